using Eco.EM.Framework.Groups;
using Eco.Welbeto.Entities;

namespace Eco.Welbeto.Helpers
{
    public static partial class Player
    {
        /// <summary>The members of an EM group.</summary>
        public static IEnumerable<Member> CreateMembersRange(HashSet<SimpleGroupUser> groupUsers)
            => groupUsers.Select(u => new Member { Name = u.Name, SlgId = u.SlgID, SteamId = u.SteamID }).ToList();
    }
}
