using Eco.EM.Framework.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;

namespace Eco.Welbeto.PlayerManager.Helpers
{
    public static partial class Data
    {
        // Returns the user of the given name, or null
        public static User GetUser(this string userName)
        {
            return PlayerUtils.GetUser(userName);
        }


        // Returns the user who typed a command, or null when it came over RCON
        public static User GetUserFromClient(this IChatClient chatClient)
        {
            // Only clients that are User instances yield a user. Any other IChatClient, such as an
            // RCON client, gives null.
            return chatClient as User;
        }
    }
}
