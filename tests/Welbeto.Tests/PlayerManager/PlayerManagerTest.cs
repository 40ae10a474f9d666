namespace Welbeto.Tests.PlayerManager
{
    /// <summary>What the Player Manager's tests share.</summary>
    public abstract class PlayerManagerTest
    {
        /// <summary>The prefix of command feedback in chat.</summary>
        protected const string Tb = "<color=#50C878>[WelbetoToolbox]: </color>";
        /// <summary>
        /// Ann's address is in a local pool, while Bob's falls in the geolocation test ranges.
        /// </summary>
        protected const string AnnIds = "user Ann admin ip=192.168.1.5 steam=76561 slg=slgann";
        protected const string BobIds = "user Bob ip=81.2.69.160 steam=76562 slg=slgbob";
    }
}
