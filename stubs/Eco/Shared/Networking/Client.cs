// Stand-in of the Eco server's client connection (Eco.Shared.Networking): remote calls to a player's game client are
// printed, a question gets the answer given beforehand; the address a player connects from, and disconnecting them.
using System.Net;
using Eco.Gameplay.Players;

namespace Eco.Shared.Networking
{
    public partial class Client
    {
        public Client(User user) => User = user;

        public User User { get; }

        /// <summary>Answers the player gave beforehand to the next popups that ask a question.</summary>
        public Queue<bool> Answers { get; } = new();

        public Task<T> RPCAsync<T>(string name, params object[] args)
        {
            var text = string.Join(" | ", args.Where(a => a is not Client).Select(a => a?.ToString()));
            bool answer;
            lock (Answers) answer = Answers.Count > 0 && Answers.Dequeue();
            StandIn.Out.Show(User.Name, name, $"{text} -> {(answer ? "yes" : "no")}");
            return Task.FromResult((T)(object)answer);
        }

        public void RPC(string name, params object[] args)
        {
            StandIn.Out.Show(User.Name, name, string.Join(" | ", args.Where(a => a is not Client).Select(a => a?.ToString())));
        }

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
