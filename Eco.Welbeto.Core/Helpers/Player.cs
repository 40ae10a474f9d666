using Eco.EM.Framework.Groups;
using System.Net;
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

        /// <summary>
        /// False for null, so callers need not check the user first.
        /// </summary>
        public static bool IsOnline(User user) => user != null && user.IsOnline;

        /// <summary>
        /// Relies on an implicit conversion from User to Member, which must exist for this to
        /// compile.
        /// </summary>
        public static Member CreateMember(User user) => user;

        /// <summary>
        /// The user goes through the same conversion, then is compared with Member's == operator.
        /// </summary>
        public static bool HasUserAsMember(User user, Member member) => CreateMember(user) == member;

        /// <summary>The members of an EM group.</summary>
        public static IEnumerable<Member> CreateMembersRange(HashSet<SimpleGroupUser> groupUsers)
            => groupUsers.Select(u => new Member { Name = u.Name, SlgId = u.SlgID, SteamId = u.SteamID }).ToList();

        /// <summary>The IP address the user connects from, as text; null when unknown.</summary>
        public static string ExtractIp(User user) => ExtractIpRaw(user)?.ToString();

        /// <summary>The IP address the user connects from; null when unknown.</summary>
        public static IPAddress ExtractIpRaw(User user) => user?.Client?.IPAddress;

        /// <summary>An id made of the user's name and ids, unique per user (titles of per-user timers).</summary>
        public static string CreateExtendedId(User user) => string.Join("-", user.Name, user.SteamId, user.SlgId);
    }
}
