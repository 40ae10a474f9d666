// Stand-in of the Eco server's client connection (Eco.Shared.Networking): the address a player connects from,
// and disconnecting them.
using System.Net;
using Eco.Gameplay.Players;

namespace Eco.Shared.Networking
{
    public partial class Client
    {
        /// <summary>The address the player connects from; the server's own machine unless set.</summary>
        public IPAddress IPAddress { get; set; } = IPAddress.Loopback;

        /// <summary>True when the player connects from the server's machine or a private network.</summary>
        public bool IsLocal
        {
            get
            {
                var b = IPAddress.MapToIPv4().GetAddressBytes();
                return IPAddress.IsLoopback(IPAddress) || b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168);
            }
        }

        /// <summary>Closes the player's connection: they see why, and are logged out.</summary>
        public void Disconnect(string reason, string message)
        {
            StandIn.Out.Show(User.Name, "disconnected", $"{reason} {message}");
            UserManager.SetOnline(User, false);
        }
    }
}
