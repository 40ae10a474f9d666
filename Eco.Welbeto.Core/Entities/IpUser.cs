using System.Net;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;

namespace Eco.Welbeto.Entities
{
    /// <summary>
    /// An online user and the IP address they connect from.
    /// </summary>
    public class IpUser
    {
        public IPAddress IPAddress { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Looked up again on every access. When no user has this id, Name and NameUILink are both
        /// null.
        /// </summary>
        private User User => UserManager.Users.FirstOrDefault(u => u.Id == UserId);
        public string Name => User?.Name;
        public string NameUILink => User?.UILink();
    }
}
