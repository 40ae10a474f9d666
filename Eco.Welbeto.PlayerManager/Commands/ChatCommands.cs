/*
 * Admin-only chat subcommands under ManagePlayer that deliver formatted messages: a server-wide
 * announcement, a private test announcement, a warning to one user and a direct message to one
 * user. Each command builds a rich-text string from size and color tags and sends it through chat,
 * mail and a popup. Ann, AnnTest and MsgMe first check the popup and tag options through Display
 * and return early when those options are rejected. Callers can be in-game players or RCON, and
 * Player.CallerRCON decides whether the sender's confirmation goes to the caller's User in chat or
 * back over RCON.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.Gameplay.Objects;
using Eco.Shared;
using Eco.Gameplay.Players;
using Eco.Gameplay.Plugins.PersistentData;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.World;
using Eco.Gameplay.World.EcoLog;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Shared.Voxel;
using Eco.Shared.Math;
using Eco.Welbeto.PlayerManager.Helpers;
using Eco.EM.Framework.Utils;
using Player = Eco.Welbeto.Helpers.Player;
using ChatHelper = Eco.Welbeto.Helpers.Chat;

namespace Eco.Welbeto.PlayerManager.Commands
{
    [ChatCommandHandler]
    internal class ChatCommands
    {
        /// <summary>
        /// Mail goes to every known user, but popups go only to online users, so offline players
        /// can still read the text in their mail. Example: size 28 with an empty header and a valid
        /// server tag gives '&lt;size=28&gt;&lt;color=yellow&gt;' plus the configured tag, then
        /// '&lt;/color&gt;: ' plus the text and '&lt;/size&gt;'.
        /// </summary>
        [ChatSubCommand("ManagePlayer", "Sends server announcement.", "Ann", ChatAuthorizationLevel.Admin)]
        public static void Ann(IChatClient chatClient, string text, int size = 28, bool showAsPopUp = false, bool showAsOKBox = true, bool addToMail = true, string windowHeader = "", string tag = "Notification")
        {
            string comID = "ann";
            tag = tag.Trim();
            windowHeader = windowHeader.Trim();

            // The server tag replaces the header only when the header is blank after trimming; a
            // non-blank header is kept as given.
            if (windowHeader == string.Empty && Textual.IsValidServerTag())
            {
                windowHeader = WelbetoToolbox.GeneralConfig.ServerTag;
            }

            string broadcastText = $"<size={size}>" + $"<color=yellow>{windowHeader}</color>" + ": " + text + "</size>";
            var texts = Textual.LocalizeStr("Announcement has been sent.");

            // Validation runs before anything is sent, so a rejected popup combination or tag
            // produces no chat, mail or popup.
            if (Display.IncorrectPopUpTypeExclusive(chatClient, showAsPopUp, showAsOKBox, comID) || Display.IncorrectTagType(chatClient, comID, tag))
            {
                return;
            }

            if (addToMail)
            {
                UserManager.Users.ForEach(u => ChatHelper.SendPlayerConfMail(false, u, broadcastText));
            }

            ChatHelper.SendAll(broadcastText);

            UserManager.OnlineUsers.ForEach(u => Display.TryPop(u, showAsPopUp, showAsOKBox, windowHeader, text, size));

            // An in-game caller gets the confirmation as a player message; an RCON caller has no
            // User, so the reply goes back over RCON instead.
            if (!Player.CallerRCON(chatClient))
            {
                ChatHelper.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), texts);
                return;
            }

            ChatHelper.SendRCONMsg(chatClient, texts);
        }

        /// <summary>
        /// Only the issuing user receives the chat line and the popup; nothing is mailed and no
        /// other player sees it.
        /// </summary>
        [ChatSubCommand("ManagePlayer", "Sends test (invisible) server announcement, only to the issuing user.", "AnnTest", ChatAuthorizationLevel.Admin)]
        public static void AnnTest(User user, string text, int size = 28, bool showAsPopUp = false, bool showAsOKBox = true, bool leaveIfOffline = true, bool showINotifications = true, string windowHeader = "Server Announcement", string tag = "Notification")
        {
            string comID = "AnnTest";
            tag = tag.Trim();
            windowHeader = windowHeader.Trim();

            if (Display.IncorrectPopUpTypeExclusive(user, showAsPopUp, showAsOKBox, comID) || Display.IncorrectTagType(user, comID, tag))
            {
                return;
            }

            // This uses the same markup as Ann, but the header defaults to 'Server Announcement'
            // and is never replaced by the server tag.
            ChatHelper.SendPlayerConf(false, user, $"<size={size}>" + $"<color=yellow>{windowHeader}</color>" + ": " + text + "</size>");

            Display.TryPop(user, showAsPopUp, showAsOKBox, windowHeader, text, size);
        }

        /// <summary>
        /// Unlike Ann and MsgMe, Warn does no popup or tag validation, and its popup body is the
        /// full marked-up message, including the 'warned by' line, rather than the bare text.
        /// </summary>
        [ChatSubCommand("ManagePlayer", "Sends warning to user.", "Warn", ChatAuthorizationLevel.Admin)]
        public static void Warn(IChatClient chatClient, User targetUser, string text, int size = 28, bool showAsPopUp = false, bool showAsOKBox = true, bool addToMail = true, string windowHeader = "Warning")
        {
            windowHeader = windowHeader.Trim();

            string senderMsgRCON, senderMsgIngame;

            // The 'warned by' line names an in-game caller as a clickable UI link, or shows the
            // literal 'RCON' when the command came over RCON.
            if (!Player.CallerRCON(chatClient))
            {
                senderMsgIngame = Textual.LocalizeFormat("You have been {0}warned{1} by {2}", "<color=red>", "</color>", PlayerUtils.GetUser(chatClient.Name).UILink());
            }
            else
            {
                senderMsgRCON = Textual.LocalizeFormat("You have been {0}warned{1} by {2}", "<color=red>", "</color>", "RCON");
                senderMsgIngame = senderMsgRCON;
            }

            // Chat and mail use a fixed size of 26; the size parameter only affects the popup.
            string msgString = $"<size=26>" + senderMsgIngame + "<br>" + "<br>" + "<color=yellow>" + Textual.LocalizeStr("Warning text:") + "</color>" + " " + text + "</size>";
            string senderConf = Textual.LocalizeStr("Warning has been sent.");

            if (addToMail)
            {
                ChatHelper.SendPlayerConfMail(false, targetUser.Name, msgString);
            }

            ChatHelper.SendPlayerConf(false, false, targetUser, msgString);

            Display.TryPop(targetUser, showAsPopUp, showAsOKBox, windowHeader, msgString, size);

            if (!Player.CallerRCON(chatClient))
            {
                ChatHelper.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), senderConf);
                return;
            }

            ChatHelper.SendRCONMsg(chatClient, senderConf);
        }

        [ChatSubCommand("ManagePlayer", "Sends server message to specific user.", "MsgMe", ChatAuthorizationLevel.Admin)]
        public static void MsgMe(IChatClient chatClient, User targetUser, string text, int size = 28, bool showAsPopUp = false, bool showAsOKBox = true, string windowHeader = "Administrative Message", string tag = "General")
        {
            string comID = "MsgMe";
            tag = tag.Trim();
            windowHeader = windowHeader.Trim();

            if (Display.IncorrectPopUpTypeExclusive(chatClient, showAsPopUp, showAsOKBox, comID) || Display.IncorrectTagType(chatClient, comID, tag))
            {
                return;
            }

            // The server tag replaces the header only when the caller kept the default
            // 'Administrative Message' (compared ignoring case) and a valid tag is configured; any
            // custom header is kept.
            if (windowHeader.Equals("Administrative Message", StringComparison.OrdinalIgnoreCase))
            {
                if (Textual.IsValidServerTag())
                {
                    windowHeader = WelbetoToolbox.GeneralConfig.ServerTag;
                }
            }

            string senderMsgIngame, senderMsgRCON, senderConf;

            // Both branches build the same small italic '(-) sent by: ...' footer; only the name
            // differs, a UI link for players and the raw client name for RCON.
            if (!Player.CallerRCON(chatClient))
            {
                senderMsgRCON = "<i>" + "<size=16>" + "(-)" + Textual.LocalizeFormat("sent by: {0}", PlayerUtils.GetUser(chatClient.Name).UILink()) + "</i>" + "</size>";
                senderMsgIngame = senderMsgRCON;
            }
            else
            {
                senderMsgRCON = "<i>" + "<size=16>" + "(-)" + Textual.LocalizeFormat("sent by: {0}", chatClient.Name) + "</i>" + "</size>";
                senderMsgIngame = senderMsgRCON;
            }

            // extendedTitle goes to chat and mail with the colored header in front; msgString
            // leaves the header out because the header is passed to the popup separately.
            string extendedTitle = "<color=yellow>" + windowHeader + "</color>" + ":" + " " + text + "<br>" + senderMsgIngame;
            string msgString = text + "<br>" + "<br>" + senderMsgIngame;

            senderConf = Textual.LocalizeStr("Your message has been sent.");

            Display.TryPop(targetUser, showAsPopUp, showAsOKBox, windowHeader, msgString, size);

            ChatHelper.SendPlayerConf(false, false, targetUser, extendedTitle);

            // Unlike Ann and Warn, MsgMe always mails the message, because it has no addToMail
            // switch.
            ChatHelper.SendPlayerConfMail(false, targetUser.Name, extendedTitle);

            if (!Player.CallerRCON(chatClient))
            {
                ChatHelper.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), senderConf);
                return;
            }

            ChatHelper.SendRCONMsg(chatClient, senderConf);
        }
    }
}
