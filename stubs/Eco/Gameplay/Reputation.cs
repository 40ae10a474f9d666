// Stand-in of the Eco server's reputation (Eco.Gameplay.Economy.Reputation): a user's reputation is kept on the user.
using Eco.Core.Controller;
using Eco.Core.Utils;
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Economy.Reputation
{
    public partial class ReputationManager
    {
        public static ReputationManager Obj { get; } = new();

        /// <summary>Raised with the user whose reputation changed.</summary>
        public static ThreadSafeAction<User> UserReputationChangedEvent { get; } = new();

        /// <summary>The user's reputation, as the clients watch it.</summary>
        public IController GetReputation(User user) => user;

        /// <summary>Stand-in only: the user's reputation becomes <paramref name="value"/>.</summary>
        public static void SetReputation(User user, float value)
        {
            user.Reputation = value;
            UserReputationChangedEvent.Invoke(user);
        }
    }
}
