/*
 * Checks chat-command options and builds rich-text strings for player-manager output. Each check
 * sends its error to the caller's side: an in-game error for a client, or an RCON message when
 * Player.CallerRCON is true. The two Incorrect* checks return true once they have reported a
 * problem, so a command can stop there. TryPop shows a message to an online user as an OK box, an
 * info panel, or both, and GetTimeLeft and CarMoved format yellow-highlighted text. No state is
 * kept between calls.
 */
using System;
using System.Linq;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Gameplay.Vehicles;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Serialization;
using Eco.Shared.Utils;
using Eco.World;
using Newtonsoft.Json;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.PlayerManager.Helpers
{
    public class Display
    {
        // Searches in chatTagTypes to determine if the caller's client or RCON used a wrong tag
        public static bool IncorrectTagType(IChatClient chatClient, string cmd, string tagType)
        {
            // The match ignores case, so "Chat" and "chat" both pass; any tag not listed in
            // Config.chatTagTypes is reported.
            if (!Config.chatTagTypes.Any(x => x.Equals(tagType, StringComparison.OrdinalIgnoreCase)))
            {
                // Client callers see the allowed tags in yellow, while RCON callers get the same
                // list without color tags through SendRCONError.
                if (!Player.CallerRCON(chatClient))
                {
                    string tags = "<color=yellow>" + string.Join(", ", Config.chatTagTypes) + "</color>";
                    string errDesc = Textual.LocalizeFormat("For tag types use either: {0}", tags);

                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, message: errDesc);

                    return true;
                }

                string msg = Textual.LocalizeFormat("For tag types use either: {0}", string.Join(", ", Config.chatTagTypes));

                Welbeto.Errors.SendRCONError(chatClient, cmd, msg);

                return true;
            }

            return false;
        }


        // Determines if caller's client or RCON used a popup combination that isn't accepted.
        public static bool IncorrectPopUpTypeExclusive(IChatClient chatClient, bool showAsPopUp, bool showAsOKBox, string cmd)
        {
            // Only setting both flags is refused; leaving both false passes this check, and TryPop
            // then shows nothing.
            if (showAsPopUp && showAsOKBox)
            {
                if (!Player.CallerRCON(chatClient))
                {
                    string desc = Textual.LocalizeFormat("Use only one, either: {0}", $"<color=yellow>" +
                                                                        $"showAsPopUp" +
                                                                        $"</color> or " +
                                                                        $"<color=yellow>" +
                                                                        $"showAsOKBox" +
                                                                        $"</color>.");

                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, message: desc);

                    return true;
                }

                var msg = Textual.LocalizeFormat("Use only one, either: {0}", $"showAsPopUp" +
                                                                        $" or " +
                                                                        $"showAsOKBox.");
                Chat.SendRCONMsg(chatClient, msg);

                return true;
            }

            return false;
        }


        public static void TryPop(User targetUser, bool showAsPopUp, bool showAsOKBox, string windowTitle, string msg, int size)
        {
            // Nothing is shown when neither flag is set or the user is offline; size goes straight
            // into the size tag, so it is expected to be a usable font size.
            if ((showAsOKBox || showAsPopUp) && targetUser.IsOnline)
            {
                // An exception from opening either window is caught and reported through
                // ConsolePopUpFailed, so a failed popup does not end the calling command.
                try
                {
                    if (showAsOKBox)
                    {
                        string okBoxPrompt = $"<size={size}>" +
                        $"<color=yellow>" +
                        $"{windowTitle}" +
                        $"</color>" +
                        $"<br>" +
                        $"<br>" +
                        $"{msg}" +
                        $"</size>";

                        targetUser.Player.OkBox(Textual.Localize(okBoxPrompt));
                    }

                    // This is not an else branch, so both the OK box and the info panel open when
                    // both flags are true; here the title is the panel title rather than part of
                    // the body.
                    if (showAsPopUp)
                    {
                        var popPrompt = $"<size={size}>" +
                                        $"{msg}" +
                                        $"</size>";

                        targetUser.Player.OpenInfoPanel(windowTitle, popPrompt, "general");
                    }
                }
                catch (Exception)
                {
                    Welbeto.Errors.ConsolePopUpFailed(targetUser);
                }
            }
        }
        

        internal static string GetTimeLeft(TimeSpan span)
        {
            // The h, m and s formats print the TimeSpan's hour, minute and second parts without
            // padding, e.g. 1:05:09 gives 1h 5m 9s; whole days are not shown, so 1 day 2 hours
            // reads 2h.
            return
                $"{"<color=white>"}" +
                $"{"<color=yellow>"}{span:h''}{"</color>"}h " +
                $"{"<color=yellow>"}{span:m''}{"</color>"}m " +
                $"{"<color=yellow>"}{span:s''}{"</color>"}s";
        }


        internal static string CarMoved(float distance)
        {
            // The ".0#" format keeps one or two decimals, e.g. 12.5 prints "12.5" and 3.456 prints
            // "3.46"; with no digit before the point, 0.5 prints ".5".
            return
                Textual.LocalizeFormat("{0}Please wait{1} selected vehicle is being moved. Distance between points: {2} meters.", $"{"<color=yellow>"}", $"{"</color>"}", $"{"<color=yellow>"}" + distance.ToString(".0#") + "</color>") +
                $"{"<br>"}" +
                $"{"<color=yellow>"}{Textual.LocalizeStr("This make take several seconds.")}</color>";
        }
    }
}
