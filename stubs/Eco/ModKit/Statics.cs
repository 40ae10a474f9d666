// Stand-in of the Eco server's mod kit statics (Eco.ModKit.Statics).
using Eco.Gameplay.Players;

namespace Eco.ModKit.Statics
{
    public static partial class StaticModPlayer
    {
        /// <summary>Recomputes the user's stats from their skills; nothing is kept of them here.</summary>
        public static void BuildUserStats(User user) { }
    }
}
