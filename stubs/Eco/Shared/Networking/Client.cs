// Stand-in of the Eco server's client connection (Eco.Shared.Networking): remote calls to a player's game
// client are printed; a question gets the answer the player gave beforehand.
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
    }
}
