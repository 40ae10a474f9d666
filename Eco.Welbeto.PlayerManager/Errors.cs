/*
 * Reports Player Manager command failures back to whoever issued the command. Most methods first
 * ask Player.CallerRCON whether the caller is a remote console. In-game callers are resolved to a
 * User by their chat name and get the message through Welbeto.Errors.Error, with users and skills
 * shown as UILinks. RCON callers get the same text through SendRCONError, with plain names in
 * place of links. ErrorNoIPDetails and ErrorConsoleIpInfo have no such branch: the first always
 * writes to a given User, and the second always writes to the server console.
 */
using System;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.PlayerManager.Helpers;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.PlayerManager
{
    public class Errors
    {
        public static void ErrorPlayerNotOnline(IChatClient chatClient, string cmd, User targetUser)
        {
            // The RCON branch below uses targetUser.Name in a string array instead of UILink, so
            // console output carries only the bare name.
            if(!Player.CallerRCON(chatClient))
            {
                var localizedString = Textual.LocalizeFormat("Target user {0} is offline.",targetUser.UILink());
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                var localizedString = Textual.LocalizeFormat("Target user {0} is offline.", new string[] {targetUser.Name});
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        /// <summary>
        /// Sent when a command tries to change a root skill. In-game the skill appears as its
        /// UILink; over RCON it appears as its DisplayName.
        /// </summary>
        public static void ErrorRootSkill(IChatClient chatClient, string cmd, Skill skill)
        {
            if(!Player.CallerRCON(chatClient))
            {
                var localizedString = Textual.LocalizeFormat("{0} is a root skill and cannot be altered.", skill.UILink());
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);        
            }else
            {
                var localizedString = Textual.LocalizeFormat("{0} is a root skill and cannot be altered.", new string[] {skill.DisplayName});
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        public static void ErrorPropNotExists(IChatClient chatClient, string cmd)
        {
            // The text holds no names, so it is localized once before the branch and shared by
            // both paths.
            var localizedString = Textual.LocalizeStr("Could not find anything. Check name.");
            if(!Player.CallerRCON(chatClient))
            {
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        public static void ErrorUnlearntNoScroll(IChatClient chatClient, string cmd)
        {
            // This warns and does not abort: the text tells the caller that a standard reset is
            // done in place of an unlearn.
            var localizedString = Textual.LocalizeStr("This skill requires no scroll to learn, it has no unlearnt state. Standard reset will be performed.");
            if(!Player.CallerRCON(chatClient))
            {
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        public static void ErrorUserPropUnknown(IChatClient chatClient, string cmd, string propName, Type skill)
        {
            // The message goes out only when skill is non-null and GetSkillFromType resolves it. A
            // null or unresolvable type returns without telling the caller anything. The name
            // shown is the caller's own chat name, not a target's.
            if(skill != null && skill.GetSkillFromType() != null)
            {
                if(!Player.CallerRCON(chatClient))
                {
                    var localizedString = Textual.LocalizeFormat("{0} doesn't know any skill, containing name {1}", chatClient.Name.GetUser().UILink(), propName);
                    Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
                }else
                {
                    var localizedString = Textual.LocalizeFormat("{0} doesn't know any skill, containing name {1}", new string[] {chatClient.Name, propName});
                    Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
                }
            }
        }

        public static void ErrorMultipleProp(IChatClient chatClient, string cmd, string prop)
        {
            // prop goes into the message as plain text in both branches, so in-game callers also
            // see no link here.
            var localizedString = Textual.LocalizeFormat("String {0} returns multiple options. Use more precise name.", new string[] {prop});
            if(!Player.CallerRCON(chatClient))
            {
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        public static void ErrorUnableIp(IChatClient chatClient, User userToCheck, string cmd)
        {
            // The user is named by plain Name, not UILink, and the text asks the caller to check
            // whether the target is still connected.
            var localizedString = Textual.LocalizeFormat("Unable to retrieve the IP address of user {0}. Check if the target is still connected.", userToCheck.Name);
            if(!Player.CallerRCON(chatClient))
            {
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                Welbeto.Errors.SendRCONError(chatClient, cmd, localizedString, null, null);
            }

        }

        public static void ErrorNoIPDetails(User user, string cmd, string msgStatus, string msgBody)
        {
            // Only the composed detail line goes through the localizer. Example: status "ERROR"
            // and body "Invalid key" give "Status: ERROR, Error message: <i><color=yellow>Invalid
            // key</color></i>". The error and detail strings are then both passed to Error for the
            // given user.
            string locError = "There was an error retrieving detailed IP Address info.";
            string locStatus = "Status";
            string locErrMsg = "Error message";
            string locMessage = Textual.LocalizeFromArray(locStatus,": ", msgStatus, ", ", locErrMsg, ": <i><color=yellow>", msgBody, "</color></i>");
            Welbeto.Errors.Error(user, cmd, null, null, locError, locMessage);
        }

        public static void ErrorUserNoTalents(IChatClient chatClient, User targetUser, string cmd)
        {
            if(!Player.CallerRCON(chatClient))
            {
                // In-game the target shows as a UILink; over RCON only its Name is used.
                var localizedString = Textual.LocalizeFormat("{0} does not have any talents selected.", targetUser.UILink());
                Welbeto.Errors.Error(chatClient.Name.GetUser(), cmd, null, null, localizedString);
            }else
            {
                var localizedString = Textual.LocalizeFormat("{0} does not have any talents selected.", new string[] {targetUser.Name});
                Welbeto.Errors.SendRCONError(chatClient, cmd, null, null, localizedString);
            }
        }

        public static void ErrorConsoleIpInfo()
        {
            // Has no chat client, so the warning can only go to the server console. The text says
            // the caller falls back to basic IP info.
            Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("There was a problem getting detailed IP address information. Only basic info will be available."));
        }

        public static void CarNoLongerInWorld(IChatClient chatClient)
        {
            var locError1 = Textual.LocalizeStr("Vehicle with the selected ID doesn't exist, is no longer deployed in the world, or it might have been stored.");
            var locError2 = Textual.LocalizeStr("Use the listing command again, to check the new IDs.");
            var locError3 = Textual.LocalizeStr("Vehicle IDs change every time they are stored and re-deployed.");

            // The in-game text is wrapped in yellow and has a line break after the first sentence.
            // locError5 is the plain, space-joined version for RCON, where color tags would show
            // up as raw markup.
            var locError4  = "<color=yellow>"+locError1 + "<br>"+ locError2 + locError3+"</color>";
            var locError5 = string.Join(" ", new string[]{locError1, locError2, locError3});
            if(!Player.CallerRCON(chatClient))
            {
                // In-game callers see the text twice: once as a confirmation popup through
                // Chat.SendPlayerConf, and once as a chat error.
                Chat.SendPlayerConf(chatClient.GetUserFromClient(), new string[]{locError4});
                chatClient.ErrorLocStr(locError4);
            }else
            {
                chatClient.ErrorLocStr(locError5);
            }
        }
    }

}
