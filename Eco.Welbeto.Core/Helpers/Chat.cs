using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Messages to players and to RCON, shared by every module.
    /// </summary>
    public static partial class Chat
    {
        /// <summary>The prefix of command feedback: the configured one, or the WelbetoToolbox tag.</summary>
        private static string Header => Textual.IsValidServerNameInFeedback() ? WelbetoToolbox.GeneralConfig.CommandFeedbackString : Textual.Formatters.tb;

        /// <summary>Confirmation of a command to the user who typed it.</summary>
        public static void SendPlayerConf(User user, params string[] message) => user?.Player.MsgLocStr(Header + Textual.LocalizeFromArray(message));

        /// <summary>Message to a user, with or without the feedback prefix.</summary>
        public static void SendPlayerConf(bool header, User user, string message) => user?.Player.MsgLocStr((header ? Header : "") + message);

        /// <summary>Message to a user, with or without the feedback prefix; a temporary one is shown the same way here.</summary>
        public static void SendPlayerConf(bool header, bool temporary, User user, string message) => SendPlayerConf(header, user, message);

        /// <summary>Plain text answer to an RCON caller.</summary>
        public static void SendRCONMsg(IChatClient chatClient, string message) => chatClient?.MsgLocStr(message);

        /// <summary>
        /// Always goes to a player. Callers that may be RCON use the IChatClient overloads below.
        /// </summary>
        public static void SendPlayerConfProperty(User user, string property, bool value)
            => SendPlayerConf(user, Textual.LocalizeFormat("{0} is now {1}.", property, Textual.EnabledDisabledText(value)));

        public static void SendPlayerConfPropertySet(IChatClient chatClient, string property, string value)
        {
            string message = Textual.LocalizeFormat("{0} has been set to {1}.", property, value);
            // Players get the message with the feedback prefix. Any other client, such as RCON,
            // gets it plain.
            if (chatClient is User user) SendPlayerConf(user, message);
            else SendRCONMsg(chatClient, message);
        }

        public static void SendPlayerConfModuleStatus(IChatClient chatClient, string module, bool enabled)
        {
            string message = Textual.LocalizeFormat("{0} is now {1}.", module, Textual.EnabledDisabledText(enabled));
            if (chatClient is User user) SendPlayerConf(user, message);
            else SendRCONMsg(chatClient, message);
        }

        /// <summary>
        /// The yellow color tags wrap only the message, not the prefix.
        /// </summary>
        public static void SendWarning(User user, string message) => user?.Player.MsgLocStr(Header + Textual.Formatters.colYel + message + Textual.Formatters.colOff);

        /// <summary>
        /// No prefix is added. Unlike the other methods, the message comes before the user here.
        /// </summary>
        public static void SendError(string message, User user) => user?.Player.ErrorLocStr(message);

        /// <summary>Message in the user's event feed.</summary>
        public static void SendFeed(bool header, User user, string message) => user?.Player.Feed((header ? Header : "") + message);

        /// <summary>Message to the user's mailbox.</summary>
        public static void SendPlayerConfMail(bool header, User user, string message) => user?.Player.Mail((header ? Header : "") + message);

        /// <summary>
        /// Whatever FindUserByName returns is passed on; a null user receives nothing.
        /// </summary>
        public static void SendPlayerConfMail(bool header, string userName, string message) => SendPlayerConfMail(header, UserManager.FindUserByName(userName), message);

        /// <summary>Message to every online user.</summary>
        public static void SendAll(string message)
        {
            // Online users only, with no prefix. Users who are offline never see it.
            foreach (var user in UserManager.OnlineUsers) user.Player.MsgLocStr(message);
        }
    }
}
