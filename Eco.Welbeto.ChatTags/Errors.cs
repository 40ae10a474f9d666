/*
 * Builds localized error texts for the chat-tag module and passes them to the shared
 * Eco.Welbeto.Errors helpers. Console variants report bad config values and load or save failures
 * to the server console, with an optional reason. Chat variants take the calling chat client and a
 * command name. When Player.CallerRCON reports that the caller is not RCON, the text goes as
 * player feedback to the user found by that client's name; otherwise it goes back through
 * SendRCONError. Some RCON branches send a plainer text without the color and bold markup used for
 * players.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;

using Eco.EM.Framework.Utils;
using Player = Eco.Welbeto.Helpers.Player;
using Textual = Eco.Welbeto.Helpers.Textual;

namespace Eco.Welbeto.ChatTags
{
    class Errors
    {
        /// <summary>
        /// Reports an invalid underline color for a category; the reason says only a HEX code or
        /// one of 16 color names is accepted, and the message says the default color is used
        /// instead.
        /// </summary>
        internal static void ErrorConsoleWrongUnderlineColorValue(string colorCategory, string wrongValue)
        {
            string console = Textual.LocalizeFormat("Underline color value {0} set for {1} is not valid. Default color will be used.", wrongValue, colorCategory);
            string reason = Textual.LocalizeStr("Make sure you either use HEX color code or one of the 16 available color names.");
            Eco.Welbeto.Errors.ErrorConsole(console, reason);
        }

        /// <summary>
        /// Same shape as the underline variant, but for the main tag color.
        /// </summary>
        internal static void ErrorConsoleWrongColorValue(string colorCategory, string wrongValue)
        {
            string console = Textual.LocalizeFormat("Color value {0} set for {1} is not valid. Default color will be used.", wrongValue, colorCategory);
            string reason = Textual.LocalizeStr("Make sure you either use HEX color code or one of the 16 available color names.");
            Eco.Welbeto.Errors.ErrorConsole(console, reason);
        }

        /// <summary>
        /// Same shape again, for the color of the brackets.
        /// </summary>
        internal static void ErrorConsoleWrongBracketsColorValue(string colorCategory, string wrongValue)
        {
            string console = Textual.LocalizeFormat("Brackets color value {0} set for {1} is not valid. Default color will be used.", wrongValue, colorCategory);
            string reason = Textual.LocalizeStr("Make sure you either use HEX color code or one of the 16 available color names.");
            Eco.Welbeto.Errors.ErrorConsole(console, reason);
        }

        /// <summary>
        /// No reason argument is given here, so the shared helper receives only the message.
        /// </summary>
        internal static void ErrorConsoleWrongBracketsValue(string colorCategory, string wrongValue)
        {
            Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Brackets characters {0} set for {1} is are not valid. Default brackets will be used.", wrongValue, colorCategory));
        }

        /// <summary>
        /// Pass-through so that code in this namespace can call the shared console error without
        /// qualifying it; reason defaults to null.
        /// </summary>
        internal static void ErrorConsole(string message, string reason = null) => Eco.Welbeto.Errors.ErrorConsole(message, reason);

        /// <summary>
        /// Forwards the file name and the exception unchanged to the shared loading-error reporter;
        /// the saving variant below does the same for write failures.
        /// </summary>
        internal static void ErrorConsoleLoadingData(string file, Exception ex) => Eco.Welbeto.Errors.ErrorConsoleLoadingData(file, ex);

        internal static void ErrorConsoleSavingData(string file, Exception ex) => Eco.Welbeto.Errors.ErrorConsoleSavingData(file, ex);

        /// <summary>
        /// Tells the operator that the named config file has errors and must be fixed before a
        /// restart; no separate reason is sent.
        /// </summary>
        internal static void ErrorConsoleUnableConfig(string file)
        {
            Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("{0} contains errors. Please check the log above, correct errors and restart the server.", file));
        }

        /// <summary>
        /// Chat error for a malformed bracket argument; the reason gives two-character examples
        /// such as &lt;&gt;, [] and **.
        /// </summary>
        internal static void ErrorChatBracketsIncorrect(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Bracket type should contain only two characters: opening and closing - i.e. <>, [], or **");
            // A non-RCON caller is looked up as a User by its chat client name so the error
            // reaches that player; an RCON caller gets the same reason over RCON.
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// The missing tag's name is formatted into the reason, and both kinds of caller receive
        /// that same text.
        /// </summary>
        internal static void ErrorChatTagNotExists(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("Specified tag {0} does not exist.", tagName);
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Reports that self tagging is turned off on this server; the text carries no tag name.
        /// </summary>
        internal static void ErrorSelfTagNotEnabled(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Self tagging system is not enabled on this server.");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Used when a tag to be revealed is not hidden for the target user.
        /// </summary>
        internal static void ErrorChatTagNotHidden(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("Specified tag {0} is not hidden on that user.", tagName);
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// The opposite case: the tag is already hidden.
        /// </summary>
        internal static void ErrorChatTagAlreadyHidden(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("Specified tag {0} is already hidden.", tagName);
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Reports a name clash with an existing tag.
        /// </summary>
        internal static void ErrorChatTagExists(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("Specified tag {0} already exists.", tagName);
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Rejects a rename whose new name differs from the old one in more than letter case; for
        /// example Admin to ADMIN passes the described rule, Admin to Mods does not.
        /// </summary>
        internal static void ErrorChatTagsCapNotSame(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("New name must match the old name. Only size (capitalisation) of the letters can differ.");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Refuses to add or remove a protected tag and reminds the caller that every tag can still
        /// be hidden.
        /// </summary>
        internal static void ErrorProtectedTag(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Tag with this name, cannot be added or removed, it belongs to the protected EM Group or is otherwise vital." +
                                     " Remember that all chat tags can still be hidden!");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Players get the tag name in yellow and EM Group in bold, because that markup is passed
        /// as format arguments; the RCON branch sends a separate plain sentence without the tag
        /// name.
        /// </summary>
        internal static void ErrorEMGroupTag(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("{0}{1}{2} was created for {3}EM Group{4}, if you want to alter it, simply change the EM Group.", 
                "<color=yellow>", tagName, "</color>", "<b>", "</b>");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, Textual.LocalizeStr("This tag was created for EM Group, if you want to alter it, simply change the EM Group."));
        }

        /// <summary>
        /// Rejects a negative priority value.
        /// </summary>
        internal static void ErrorPriorityNegative(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Priority must not be negative!");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Like ErrorEMGroupTag, but for assigning or removing members: the player is told to
        /// change the EM group's membership, and RCON gets a shorter plain text.
        /// </summary>
        internal static void ErrorAssignUserEMGroupTag(IChatClient chatClient, string cmd, string tagName)
        {
            string reason = Textual.LocalizeFormat("{0}{1}{2} was created for {3}EM Group{4}, if you want to assign it or remove," +
                                    " simply add/remove players to/from your EM Group.",
                                    "<color=yellow>", tagName, "</color>", "<b>", "</b>");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, Textual.LocalizeStr("This tag was created for EM Group, modify EM Group membership instead."));
        }

        /// <summary>
        /// Explains that the admin tag follows a player's admin status and cannot be assigned by
        /// hand.
        /// </summary>
        internal static void ErrorIsAdminTag(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Admin tag is assigned automatically to all admins. Simply make player an admin or demote them, to alter it.");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// The player text links the target with targetUser.UILink() and colors the tag name; the
        /// RCON text uses the plain user name instead.
        /// </summary>
        internal static void ErrorUserNotMemberTag(IChatClient chatClient, string cmd, string tagName, User targetUser)
        {
            string reason = Textual.LocalizeFormat("{0} is not a member of {1}{2}{3} tag.", targetUser.UILink(), "<color=yellow>", tagName, "</color>");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, Textual.LocalizeFormat("{0} is not  a member of {1} tag.", targetUser.Name, tagName));
        }

        /// <summary>
        /// Console-only message for deleting a tag that is not found; Logic.RemoveSaveTag calls it
        /// before returning.
        /// </summary>
        internal static void ErrorConsoleEMTagCantDelete(string name)
        {
            Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeFormat("Unable to delete: {0} chattag does not exist.", name));
        }

        /// <summary>
        /// Reports that the on-duty tag was not found among the existing tags.
        /// </summary>
        internal static void ErrorDefaultOnDutyTagNotFound(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Default on-duty tag not found.");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Reports that no on-duty tag is set in the settings, or that the settings could not be
        /// loaded.
        /// </summary>
        internal static void ErrorDefaultOnDutyTagNotInSettings(IChatClient chatClient, string cmd)
        {
            string reason = Textual.LocalizeStr("Default on-duty tag not defined in settings, or could not be loaded.");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, reason);
        }

        /// <summary>
        /// Mirrors ErrorUserNotMemberTag for a user who already has the tag: a linked, colored text
        /// for players and plain names for RCON.
        /// </summary>
        internal static void ErrorUserAlreadyMember(IChatClient chatClient, string cmd, string tagName, User targetUser)
        {
            string reason = Textual.LocalizeFormat("{0} is already a member of {1}{2}{3} tag.", targetUser.UILink(), "<color=yellow>", tagName, "</color>");
            if (!Player.CallerRCON(chatClient))
                Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, playerFeedback: reason);
            else
                Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, Textual.LocalizeFormat("{0} is already a member of {1} tag.", targetUser.Name, tagName));
        }
    }
}
