using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Welbeto.Entities;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Look-ups on users shared by every module.
    /// </summary>
    public static partial class Player
    {
        /// <summary>True when the command came over RCON, not from a player.</summary>
        public static bool CallerRCON(IChatClient chatClient) => chatClient is not User;

        public static bool IsOnline(User user) => user != null && user.IsOnline;

        public static Member CreateMember(User user) => user;

        public static bool HasUserAsMember(User user, Member member) => CreateMember(user) == member;
    }
}
