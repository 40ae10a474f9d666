using System.Net;
using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    public static partial class Player
    {
        /// <summary>The IP address the user connects from, as text; null when unknown.</summary>
        public static string ExtractIp(User user) => ExtractIpRaw(user)?.ToString();

        /// <summary>The IP address the user connects from; null when unknown.</summary>
        public static IPAddress ExtractIpRaw(User user) => user?.Client?.IPAddress;

        /// <summary>An id made of the user's name and ids, unique per user (titles of per-user timers).</summary>
        public static string CreateExtendedId(User user) => string.Join("-", user.Name, user.SteamId, user.SlgId);
    }
}
