/*
 * Implements the chat commands that manage player chat tags: creating, renaming, deleting,
 * styling, granting, hiding and self-assigning tags held in ChatTagsDirector.Config. Most handlers
 * follow the same path. The typed tag name goes through Format.TrimName and Data.GetChatTag
 * resolves it, with null meaning no such tag. Failed checks return early through the Errors
 * helpers. Then, inside a lock on ChatTagsDirector.configSaveLocker, the tag or a global setting
 * is changed, ConfigFiles.SaveConfig persists it, and the Updates helpers refresh tag config, user
 * strings and civics descriptions. Replies branch on Player.CallerRCON: one branch sends plain
 * text through Chat.SendRCONMsg, the other sends formatted confirmations to the user through
 * Chat.SendPlayerConf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.ChatTags
{
    /// <summary>
    /// Registers the static methods below as chat commands. "tags" is the parent, and each
    /// ChatSubCommand names it first and gives its own short name, such as "tag-add", which the
    /// example command comments use.
    /// </summary>
    [ChatCommandHandler]
    internal class Commands
    {
        /// <summary>
        /// Parent entry for all subcommands in this class; its body does nothing. It is marked User
        /// level, matching tag-Me and tag-DelMe, while every other subcommand here requires Admin.
        /// </summary>
        [ChatCommand("tags", "WelbetoToolbox: Player Tags related commands.", ChatAuthorizationLevel.User)]
        public static void Tags()
        {
            // Intentionally
        }

        /// <summary>
        /// Lists every tag. Players get the styled forms plus a hint about tag-show, and the RCON
        /// branch gets bare names only.
        /// </summary>
        [ChatSubCommand("tags", "Lists all created tags.", "tag-list", ChatAuthorizationLevel.Admin)]
        public static void TagsTagList(IChatClient chatClient)
        {
            // Used only to label the error reported when no tags exist.
            var cmdName = "tags-list";
            // The result may be null; the check below treats null and an empty set alike and goes
            // to the "no tags" branch.
            var chatTags = Data.GetAllTags();

            // May be null. The reply branch below still works in that case, because a null user
            // routes the reply to the RCON path.
            var user = PlayerUtils.GetUserByName(chatClient.Name);

            if (chatTags != null && chatTags.Count > 0)
            {
                // Sorts by TagName before the name lists are built from it. ToHashSet reassigns
                // the same tag objects, and any duplicates by equality collapse into one.
                chatTags = chatTags.OrderBy(x => x.TagName).ToHashSet();

                // Two parallel collections: styled names for in-game chat and bare TagName values
                // for RCON output. Being HashSets, identical strings appear only once.
                var namesFormatted = new HashSet<string>();
                var namesBare = new HashSet<string>();

                chatTags.ForEach(n => namesFormatted.Add(Style.FormatSingleTag(n)));
                chatTags.ForEach(n => namesBare.Add(n.TagName));

                // Example: tags named Admin and Builder give "Admin, Builder" for the bare list.
                // The styled list joins each FormatSingleTag result with the same separator.
                var availableTagsMsg = string.Join(", ", namesFormatted);
                var availableTagsMsgBare = string.Join(", ", namesBare);

                var dt1 = Textual.LocalizeFormat("Available tags: {0}", availableTagsMsg);
                var dt2 = Textual.LocalizeFormat("Available tags: {0}", availableTagsMsgBare);
                // Hint sent only to players. The four arguments colour "/tag-show" yellow and
                // italicise the tagName placeholder.
                var dt3 = Textual.LocalizeFormat(
                    "Detailed information on each tag, available via {0}/tag-show{1} {2}tagName{3}",
                    "<color=yellow>", "</color>", "<i>", "</i>");

                // Players with a resolved user get the styled list and the hint. Every other
                // caller gets the bare list through SendRCONMsg, including a non-RCON client whose
                // user lookup returned null.
                if (!Player.CallerRCON(chatClient) && user != null)
                {
                    Chat.SendPlayerConf(user, dt1);
                    Chat.SendPlayerConf(user, dt3);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, dt2);
                }
            }
            else
            {
                // Empty case. Players receive this through the shared Errors.Error path, and RCON
                // callers receive it as a plain message.
                var dt4 = Textual.LocalizeStr("There are currently no tags available to display.");

                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(user, cmdName, null, null, dt4, null);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, dt4);
                }
            }
        }


        /// <summary>
        /// Sets the main color of one tag after checking that both the tag and the color are valid.
        /// </summary>
        [ChatSubCommand("tags", "Assigns color to the selected tag.", "tag-color", ChatAuthorizationLevel.Admin)]
        public static void TagsTagColor(IChatClient chatClient, string tagName, string color)
        {
            var cmdName = "tag-color";
            // Each handler sanitizes the typed name with Format.TrimName before the lookup and
            // reports errors using the sanitized form.
            var tagNameSanitized = Format.TrimName(tagName);
            var user = PlayerUtils.GetUserByName(chatClient.Name);

            // Both values are computed before any check. A null from Data.GetChatTag means the tag
            // does not exist, and a null from Colors.ReturnHtmlColor means the color was not
            // accepted.
            var chatTag = Data.GetChatTag(tagNameSanitized);
            var colorSplit = Colors.ReturnHtmlColor(color);

            // Tag existence is checked before color validity, so a bad tag name together with a
            // bad color yields only the missing-tag error.
            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            if (colorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, color, false);
                return;
            }

            // This shared lock puts each config edit and the save that writes it in one critical
            // section, across all commands in this class.
            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Stored upper-cased, so "#fde698" is saved as "#FDE698". tag-add and
                    // tag-config do the same, while bracket and underline colors are stored
                    // exactly as ReturnHtmlColor returned them.
                    chatTag.Color = colorSplit.ToUpper();
                    // Saved first. UpdateTagConfig and FormatSingleTag then run on the changed
                    // object, so the confirmation shows the tag with its new color.
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    var tagUi = Style.FormatSingleTag(chatTag);
                    var dt1 = Textual.LocalizeFormat("Tag color has been changed. Your tag now: {0}", tagUi);
                    // Civics descriptions are refreshed after the tag change so they reflect the
                    // new styling.
                    Updates.UpdateCivicsDescriptions();

                    // Players get the styled preview; the RCON branch gets a fixed text without
                    // the tag preview.
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, Textual.LocalizeStr("Tag color has been changed."));
                    }
                }
            }
        }

        /// <summary>
        /// Combines what tag-brackets and tag-font do in one call. Bracket text, bracket color,
        /// italic, underline and underline color are all validated, then written together.
        /// </summary>
        [ChatSubCommand("tags", "Sets formatting options for the selected tag.", "tag-format", ChatAuthorizationLevel.Admin)]
        public static void TagsTagFormat(IChatClient chatClient, string tagName, string bracketsType, string bracketsColor,
            bool italic, bool underline, string underlineColor)
        {
            // Label passed to every error helper called by this command.
            var cmdName = "tag-format";
            var tagNameSanitized = Format.TrimName(tagName);

            var chatTag = Data.GetChatTag(tagNameSanitized);
            // Both colors are parsed up front, and each one is checked for null separately below.
            // The error names whichever input failed.
            var bracketsColorSplit = Colors.ReturnHtmlColor(bracketsColor);
            var underlineColorSplit = Colors.ReturnHtmlColor(underlineColor);

            // Checks run in this order: tag exists, bracket color, underline color, then bracket
            // length. The first failure ends the command.
            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            if (bracketsColorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, bracketsColor, false);
                return;
            }

            if (underlineColorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, underlineColor, false);
                return;
            }

            // Bracket text must be one or two characters. "[]" and "(" pass; an empty string or
            // "<<>>" is rejected.
            if (bracketsType.Length <= 0 || bracketsType.Length > 2)
            {
                Errors.ErrorChatBracketsIncorrect(chatClient, cmdName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // All five fields are written before the single save, so a failure in any
                    // check above leaves the tag untouched.
                    chatTag.Brackets = bracketsType;
                    chatTag.BracketColor = bracketsColorSplit;
                    chatTag.UnderlineColor = underlineColorSplit;
                    chatTag.Underline = underline;
                    chatTag.Italic = italic;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    var tagUi = Style.FormatSingleTag(chatTag);
                    var dt1 = Textual.LocalizeFormat("Tag color has been changed. Your tag now: {0}", tagUi);
                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        // The user is looked up again by the client's name at reply time instead
                        // of being resolved at the start.
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the bracket text and bracket color. bracketsColor defaults to "#FDE698" when
        /// the caller omits it.
        /// </summary>
        [ChatSubCommand("tags", "Sets bracket type and bracket color for selected tag.", "tag-brackets", ChatAuthorizationLevel.Admin)]
        public static void TagsTagBrackets(IChatClient chatClient, string tagName, string bracketsType, string bracketsColor = "#FDE698")
        {
            // Label for the errors this command reports.
            var cmdName = "tag-brackets";
            var tagNameSanitized = Format.TrimName(tagName);

            var chatTag = Data.GetChatTag(tagNameSanitized); // chat Tag object
            // A null result means the color was not accepted; it is checked after the tag lookup
            // result.
            var bracketsColorSplit = Colors.ReturnHtmlColor(bracketsColor);

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            if (bracketsColorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, bracketsColor, false);
                return;
            }

            // Same one-to-two-character rule as tag-format. For example, "<>" passes and "<<>>"
            // fails.
            if (bracketsType.Length <= 0 || bracketsType.Length > 2)
            {
                Errors.ErrorChatBracketsIncorrect(chatClient, cmdName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Only Brackets and BracketColor change. Italic and underline settings keep
                    // their current values.
                    chatTag.Brackets = bracketsType;
                    chatTag.BracketColor = bracketsColorSplit;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    var tagUi = Style.FormatSingleTag(chatTag);
                    // The confirmation embeds the re-rendered tag, so the admin sees the new
                    // brackets at once.
                    var dt1 = Textual.LocalizeFormat("Tag formatting changed. Your tag now: {0}", tagUi);
                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                }
            }
        }

        /*
            RCON Cmd: /tag-font "{nametag}" {italic} {Ugnt}"#FDE698"
        */

        [ChatSubCommand("tags", "Changes the format properties of the font: underline, italic, underline color", "tag-font", ChatAuthorizationLevel.Admin)]
        public static void TagsTagFont(IChatClient chatClient, string tagName, bool italic, bool underline,
            string underlineColor = "#FDE698")
        {
            // Changes only the font flags of a tag: italic, underline and the underline color,
            // which defaults to "#FDE698". Brackets and the main color are left alone.
            var cmdName = "tag-font";
            var tagNameSanitized = Format.TrimName(tagName);
            // The color is parsed before the tag lookup, but the missing-tag error still wins,
            // because that check comes first.
            var underlineColorSplit = Colors.ReturnHtmlColor(underlineColor);
            var chatTag = Data.GetChatTag(tagNameSanitized);

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // A null parse result stops the command before anything is locked or saved.
            if (underlineColorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, underlineColor, false);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // All three font fields are set before one save, then the tag config is
                    // refreshed from the changed object.
                    chatTag.Italic = italic;
                    chatTag.Underline = underline;
                    chatTag.UnderlineColor = underlineColorSplit;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    var tagUi = Style.FormatSingleTag(chatTag);
                    // A fixed confirmation without the tag preview. The RCON branch gets the
                    // shared tagChanged constant.
                    var dt1 = Textual.LocalizeFormat("Tag formatting changed.");
                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                }
            }
        }

        /*
            RCON Cmd: /tag-pri "PlayerRole" 2
        */

        [ChatSubCommand("tags", "Assigns priority to the selected tag.", "tag-pri", ChatAuthorizationLevel.Admin)]
        public static void TagsTagPriority(IChatClient chatClient, string tagName, int priority)
        {
            // Sets the priority number of one tag.
            var cmdName = "tag-pri";
            var tagNameSanitized = Format.TrimName(tagName);
            // A null here means the tag does not exist and produces ErrorChatTagNotExists.
            var chatTag = Data.GetChatTag(tagNameSanitized);

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // Zero is accepted and negatives are rejected: 0 and 2 pass, while -1 returns
            // ErrorPriorityNegative.
            if (priority < 0)
            {
                Errors.ErrorPriorityNegative(chatClient, cmdName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Saved, then UpdateTagConfig runs so the tag's stored config matches the new
                    // priority.
                    chatTag.Priority = priority;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    // The priority is wrapped in a yellow color tag in the confirmation, so 2
                    // appears as <color=yellow>2</color>.
                    var dt1 = Textual.LocalizeFormat("Tag {0} priority has been changed to {1}.",
                        Style.FormatSingleTag(chatTag), "<color=yellow>" + priority + "</color>");

                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                }
            }
        }

        /* 
            RCON: /tag-rename "PlayerRole" "NewRoleName"
        */

        [ChatSubCommand("tags", "Renames existing tag.", "tag-rename", ChatAuthorizationLevel.Admin)]
        public static void TagsTagRename(IChatClient chatClient, string tagName, string newName)
        {
            // Renames a tag after checks for existence, type, protection, sameness and name
            // clashes.
            var cmdName = "tag-rename";
            var tagNameSanitized = Format.TrimName(tagName);
            // The new name is sanitized the same way as the old one before any comparison.
            var tagNameSanitizedNew = Format.TrimName(newName);

            var chatTag = Data.GetChatTag(tagNameSanitized);
            // Computed over all tags, ignoring case, before the existence checks. "playerrole"
            // counts as taken when "PlayerRole" exists.
            var isNameTaken = Data.GetAllTags().Any(x => x.TagName.Equals(tagNameSanitizedNew, StringComparison.OrdinalIgnoreCase));

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // Tags of type EMGroup cannot be renamed through this command.
            if (chatTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorEMGroupTag(chatClient, cmdName, chatTag.TagName);
                return;
            }

            // Names that Data.NameRestricted flags are protected and keep their name. The stored
            // TagName is checked, not the typed text.
            if (Data.NameRestricted(chatTag.TagName))
            {
                Errors.ErrorProtectedTag(chatClient, cmdName);
                return;
            }

            // Names that differ only in case are refused here, before the taken check;
            // tag-ForceCap handles case-only changes. For example, renaming "PlayerRole" to
            // "playerrole" stops at this branch with "same" rather than "already exists".
            if (tagNameSanitized.Equals(tagNameSanitizedNew, StringComparison.OrdinalIgnoreCase))
            {
                var dt2 = Textual.LocalizeStr("Specified tag names are the same.");

                // Players get the message through Errors.Error; the RCON branch gets it through
                // SendRCONError.
                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmdName, null, null, dt2, null);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmdName, dt2, null, null);
                }
            }
            else if (isNameTaken)
            {
                Errors.ErrorChatTagExists(chatClient, cmdName, tagNameSanitizedNew);
            }
            else
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    {
                        // When the renamed tag is the on-duty tag, Config.OnDutyTag is rewritten
                        // too. Otherwise onduty and offduty, which look the tag up by this stored
                        // name, would still use the old name.
                        if (chatTag.TagName.Equals(ChatTagsDirector.Config.OnDutyTag, StringComparison.OrdinalIgnoreCase))
                            ChatTagsDirector.Config.OnDutyTag = tagNameSanitizedNew;
                        // The new name is stored as sanitized, keeping the casing the admin typed.
                        chatTag.TagName = tagNameSanitizedNew;
                        ConfigFiles.SaveConfig();
                        Updates.UpdateTagConfig(chatTag);
                        // Every user's strings are rebuilt, since any holder of the tag displays
                        // its name.
                        Updates.UpdateAllUserStrings();
                        var dt1 = Textual.LocalizeFormat("Tag name {0} has been changed to new name: {1}",
                            "<color=yellow>" + tagNameSanitized + "</color>",
                            "<color=yellow>" + tagNameSanitizedNew + "</color>");

                        Updates.UpdateCivicsDescriptions();

                        if (!Player.CallerRCON(chatClient))
                        {
                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                        }
                        else
                        {
                            Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                        }
                    }
                }
            }
        }

        /* 
            RCON: /tag-ForceCap "PlayerRole" "Forced"
        */

        [ChatSubCommand("tags", "Forces exact capitalisation in tag name.", "tag-ForceCap", ChatAuthorizationLevel.Admin)]
        public static void TagsTagForceCap(IChatClient chatClient, string tagName, string newName)
        {
            // Changes only the capitalisation of a tag's name, for example from "playerrole" to
            // "PlayerRole".
            var cmdName = "tag-ForceName";
            var tagNameSanitized = Format.TrimName(tagName);

            var tagNameSanitizedNew = Format.TrimName(newName);

            var chatTag = Data.GetChatTag(tagNameSanitized);

            // The new name must equal the typed old name ignoring case. "playerrole" to
            // "PlayerRole" passes, while "Player" to "PlayerRole" fails. The comparison uses the
            // typed name, not the stored TagName.
            var caseMatches = tagNameSanitized.Equals(tagNameSanitizedNew, StringComparison.OrdinalIgnoreCase);

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // Reached only after the tag is found, so a missing tag is reported before a casing
            // mismatch.
            if (!caseMatches)
            {
                Errors.ErrorChatTagsCapNotSame(chatClient, cmdName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Stored exactly as typed, then saved, and all user strings are rebuilt so the
                    // new casing shows on every holder.
                    chatTag.TagName = tagNameSanitizedNew;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    Updates.UpdateAllUserStrings();
                    var dt1 = Textual.LocalizeFormat("Tag name {0} has been changed to new name: {1}",
                        "<color=yellow>" + tagNameSanitized + "</color>",
                        "<color=yellow>" + tagNameSanitizedNew + "</color>");

                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                }
            }
        }

        /*
            RCON Cmd: /tag-add "PlayerRole" "#FEFEEF"
        */

        [ChatSubCommand("tags", "Creates new player chat tag.", "tag-add", ChatAuthorizationLevel.Admin)]
        public static void TagsTagAdd(IChatClient chatClient, string tagName, string color, int priority = 1,
            bool showInChat = true)
        {
            // Creates a new tag with a color, priority (default 1) and chat visibility (default
            // true).
            var cmdName = "tag-add";
            var tagNameSanitized = Format.TrimName(tagName);

            var tagList = Data.GetAllTags();
            // The duplicate check ignores case, so "admin" clashes with an existing "Admin".
            var isNameTaken = tagList.Any(x => x.TagName.Equals(tagNameSanitized, StringComparison.OrdinalIgnoreCase));
            var colorSplitter = Colors.ReturnHtmlColor(color);

            if (isNameTaken)
            {
                Errors.ErrorChatTagExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // Protected names cannot be used for new tags, even when no tag with that name exists
            // yet.
            if (Data.NameRestricted(tagNameSanitized))
            {
                Errors.ErrorProtectedTag(chatClient, cmdName);
                return;
            }

            // The color is validated last, so name problems are reported before color problems.
            if (colorSplitter == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, color, false);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Only these four properties are set here; every other ChatTag property keeps
                    // whatever value the type gives it on construction. The name is passed through
                    // ToTitleCase and the color is upper-cased.
                    var tmpTag = new ChatTag()
                    {
                        ShowInChat = showInChat,
                        Color = colorSplitter.ToUpper(),
                        TagName = tagNameSanitized.ToTitleCase(),
                        Priority = priority,
                    };

                    // Added to Config.PlayerTags, the list that tag-del removes from and
                    // tag-hideOnUser searches. Here the tag config refresh runs before the save.
                    ChatTagsDirector.Config.PlayerTags.Add(tmpTag);
                    Updates.UpdateTagConfig(tmpTag);
                    ConfigFiles.SaveConfig();

                    var dt1 = Textual.LocalizeFormat("Created new player chat tag {0}{1}{2}", "<color=yellow>", Style.FormatSingleTag(tmpTag), "</color>");
                    // A plain line naming the caller and the typed name. The RCON branch receives
                    // it as its reply, and Log.LogMe records it for every caller.
                    var dt2 = Textual.LocalizeFormat("{0} created new player chat tag {1}", chatClient.Name, tagNameSanitized);

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt2);
                    }
                    Log.LogMe(dt2);
                }
            }
        }

        /*
            RCON Cmd: /tag-del "PlayerRole"
        */

        [ChatSubCommand("tags", "Removes specified player chat tag.", "tag-del", ChatAuthorizationLevel.Admin)]
        public static void TagsTagDel(IChatClient chatClient, string tagName)
        {
            // Deletes a tag that is neither protected nor of type EMGroup.
            var cmdName = "tag-del";
            var tagNameSanitized = Format.TrimName(tagName);

            var allTags = Data.GetAllTags();
            // A case-insensitive scan over all tags, used together with the lookup below.
            var isNameTaken = allTags.Any(x => x.TagName.Equals(tagNameSanitized, StringComparison.OrdinalIgnoreCase));

            var targetTag = Data.GetChatTag(tagNameSanitized);

            // Both the name scan and Data.GetChatTag must find the tag; either failing gives the
            // missing-tag error.
            if (!isNameTaken || targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // The protection check uses the stored TagName and runs before the EMGroup check.
            if (Data.NameRestricted(targetTag.TagName))
            {
                Errors.ErrorProtectedTag(chatClient, cmdName);
                return;
            }

            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Removed from the list first, then saved. The removed object is still used
                    // below for the per-user refresh and the message.
                    ChatTagsDirector.Config.PlayerTags.Remove(targetTag);
                    ConfigFiles.SaveConfig();
                    // All user strings are rebuilt, and then UpdateUserStrings runs again for each
                    // user that GetAllTagUsers returns for the removed tag.
                    Updates.UpdateAllUserStrings();
                    targetTag.GetAllTagUsers().ForEach(Updates.UpdateUserStrings);
                    var dt1 = Textual.LocalizeFormat("Removed player chat tag {0}", Style.FormatSingleTag(targetTag));
                    var dt2 = Textual.LocalizeFormat("{0} removed player chat tag {1}", chatClient.Name, tagNameSanitized);

                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        // Players get this through SendWarning instead of the usual confirmation.
                        Chat.SendWarning(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt2);
                    }
                    // The removal, with the caller's name, is logged no matter how the command was
                    // issued.
                    Log.LogMe(dt2);
                }

            }
        }
        
        /*
            RCON Cmd: /tag-grant "PlayerRole" "SteamUserName"
        */

        [ChatSubCommand("tags", "Assigns tag to the player.", "tag-grant", ChatAuthorizationLevel.Admin)]
        public static void TagsTagGrant(IChatClient chatClient, string tagName, User targetUser)
        {
            // Adds a user as a member of a tag; the "admin" tag and EMGroup tags are refused.
            var cmdName = "tag-grant";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);
            // The member object is built before validation and used only when the tag is actually
            // granted.
            var targetMember = Player.CreateMember(targetUser);

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }
            // The tag named "admin", in any casing, cannot be granted with this command.
            if (targetTag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorIsAdminTag(chatClient, cmdName);
                return;
            }
            // EMGroup tags are refused with ErrorAssignUserEMGroupTag.
            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorAssignUserEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }
            // The user is converted to Member for the membership test, so an existing member gets
            // an error instead of a second entry.
            if (targetTag.Members.Contains((Member)targetUser))
            {
                Errors.ErrorUserAlreadyMember(chatClient, cmdName, tagNameSanitized, targetUser);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Adds, saves, refreshes the tag config, then rebuilds only this user's
                    // strings, because only that user's display changes.
                    targetTag.AddMember(targetMember);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    Updates.UpdateUserStrings(targetUser);
                    var dt1 = Textual.LocalizeFormat("Tag {0} has been assigned to {1}.", Style.FormatSingleTag(targetTag),
                        targetUser.UILink());
                    // Plain variant with TagName and the user's Name. The RCON branch receives it,
                    // and it is logged for every caller.
                    var dt2 = Textual.LocalizeFormat("Tag {0} has been assigned to {1}.", targetTag.TagName, targetUser.Name);

                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt2);
                    }
                    Log.LogMe(dt2);
                }
            }
        }

        /*
            RCON Cmd: /tag-hideOnUser "PlayerRole" "SteamUserName"
        */

        [ChatSubCommand("tags", "Hides chat tag on specified user.", "tag-hideOnUser", ChatAuthorizationLevel.Admin)]
        public static void TagsTagHideOnUser(IChatClient chatClient, string tagName, User targetUser)
        {
            // Hides a tag on one user who holds it; the membership itself stays.
            var cmdName = "tag-hideOnUser";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);
            // Built here but not used below; the hidden entry is added from the User directly.
            var targetMember = Player.CreateMember(targetUser);

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // Membership is judged by Data.GetUserChatTags, unlike tag-revoke, which asks
            // Data.IsMemberManualChatTag.
            if (!Data.GetUserChatTags(targetUser).Contains(targetTag))
            {
                Errors.ErrorUserNotMemberTag(chatClient, cmdName, targetTag.TagName, targetUser);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // The tag is fetched again from Config.PlayerTags by equality inside the lock,
                    // and the hidden member is added to that instance.
                    var tag = ChatTagsDirector.Config.PlayerTags.FirstOrDefault(t => t.Equals(targetTag));
                    tag.AddHiddenMember(targetUser);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("Tag {0} will be hidden on {1}.", Style.FormatSingleTag(targetTag), targetUser.UILink());
                    var dt2 = Textual.LocalizeFormat("Tag {0} will be hidden on {1}.", targetTag.TagName, targetUser.Name);

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt2);
                    }
                    // Civics descriptions are refreshed after the reply, at the end of the locked
                    // block.
                    Updates.UpdateCivicsDescriptions();
                }

            }
        }

        /*
            RCON Cmd: /tag-unhideOnUser "Admin" "SteamUserName"
        */

        [ChatSubCommand("tags", "Shows previously hidden chat tag on specified user.", "tag-unhideOnUser", ChatAuthorizationLevel.Admin)]
        public static void TagsTagUnHideOnUser(IChatClient chatClient, string tagName, User targetUser)
        {
            // Reverses tag-hideOnUser for one user who holds the tag.
            var cmdName = "tag-unHideOnUser";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }
            
            // Same membership rule as tag-hideOnUser: the tag must be among Data.GetUserChatTags
            // for the user.
            if (!Data.GetUserChatTags(targetUser).Contains(targetTag))
            {
                Errors.ErrorUserNotMemberTag(chatClient, cmdName, targetTag.TagName, targetUser);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                // Checked inside the lock, so reading the hidden state and removing the entry
                // happen together. A user who is not hidden gets ErrorChatTagNotHidden.
                if (targetTag.HasHiddenMember(targetUser))
                {
                    {
                        // The stored hidden entry is fetched first and removed as that object.
                        var hiddenMember = targetTag.GetHiddenMember(targetUser);
                        targetTag.RemoveHiddenMember(hiddenMember);
                        ConfigFiles.SaveConfig();
                        Updates.UpdateTagConfig(targetTag);
                        var dt1 = Textual.LocalizeFormat("Tag {0} has will be shown again on {1}.", Style.FormatSingleTag(targetTag), targetUser.UILink());
                        var dt2 = Textual.LocalizeFormat("Tag {0} has will be shown again on {1}.", targetTag.TagName, targetUser.Name);

                        if (!Player.CallerRCON(chatClient))
                        {
                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                        }
                        else
                        {
                            Chat.SendRCONMsg(chatClient, dt2);
                        }
                        Updates.UpdateCivicsDescriptions();
                    }
                    
                }
                else
                {
                    Errors.ErrorChatTagNotHidden(chatClient, cmdName, targetTag.TagName);
                }
            }
            
        }

        /*
            RCON Cmd: /tag-revoke "PlayerRole" "SteamUserName"
        */

        [ChatSubCommand("tags", "Remove tag from the player.", "tag-revoke", ChatAuthorizationLevel.Admin)]
        public static void TagsTagRevoke(IChatClient chatClient, string tagName, User targetUser)
        {
            // Removes a manually granted tag from a user; the "admin" tag and EMGroup tags are
            // refused.
            var cmdName = "tag-revoke";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);
            var targetMember = Player.CreateMember(targetUser);

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }
            if (targetTag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorIsAdminTag(chatClient, cmdName);
                return;
            }
            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorAssignUserEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }
            // Only manual membership, as reported by Data.IsMemberManualChatTag, can be revoked
            // here.
            if (!Data.IsMemberManualChatTag(targetUser, targetTag))
            {
                Errors.ErrorUserNotMemberTag(chatClient, cmdName, tagNameSanitized, targetUser);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Removal happens only when Members is non-null, non-empty and contains the
                    // member built from the user.
                    if (targetTag.Members != null && targetTag.Members.Count > 0 && targetTag.Members.Contains(targetMember))
                    {
                        // Finds the stored entry by SteamId when the entry has one, or else by
                        // Name. For example, an entry with an empty SteamId whose Name equals the
                        // user's name is the one removed.
                        var targetToRemove = targetTag.Members.FirstOrDefault(m => (!string.IsNullOrEmpty(m.SteamId) && m.SteamId.Equals(targetUser.SteamId)) || (m.Name.Equals(targetUser.Name)));
                        targetTag.RemoveMember(targetToRemove);
                        ConfigFiles.SaveConfig();
                        Updates.UpdateTagConfig(targetTag);
                        // Only this user's strings are rebuilt after the save and the tag refresh.
                        Updates.UpdateUserStrings(targetUser);
                        var dt1 = Textual.LocalizeFormat("Tag {0} has been revoked from {1}.",
                            Style.FormatSingleTag(targetTag), targetUser.UILink());
                        var dt2 = Textual.LocalizeFormat("Tag {0} has been revoked from {1}.", targetTag.TagName, targetUser.Name);

                        if (!Player.CallerRCON(chatClient))
                        {
                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                        }
                        else
                        {
                            Chat.SendRCONMsg(chatClient, dt2);
                        }
                        Updates.UpdateCivicsDescriptions();
                    }
                }
            }
        }

        /* 
            RCON Cmd: /tag-reload
        */

        [ChatSubCommand("tags", "Reloads tags configuration from the files.", "tag-reload", ChatAuthorizationLevel.Admin)]
        public static void TagsTagReload(IChatClient chatClient)
        {
            // Reloads the tag configuration from the files after checking that they load.
            var cmdName = "tag-reload";

            // LoadConfig is used only as a gate. A null result skips ReloadConfig and reports that
            // the file has errors.
            if (ConfigFiles.LoadConfig() != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    {

                        // The stopwatch times ReloadConfig alone, inside the lock.
                        var watch = new Stopwatch();
                        watch.Restart();
                        ConfigFiles.ReloadConfig();
                        watch.Stop();
                        var dt1 = Textual.LocalizeStr("Tag Configuration has been reloaded. It took less than a second on your server.");

                        // Above 1000 ms the message shows minutes and seconds: 1500 ms formats as
                        // "00:01" and 75000 ms as "01:15". At or below 1000 ms the fixed "less
                        // than a second" text is kept.
                        if (watch.Elapsed.TotalMilliseconds > 1000)
                        {
                            dt1 = Textual.LocalizeFormat(
                                "Tag Configuration has been reloaded. It took {0} on your server.",
                                TimeSpan.FromMilliseconds(watch.ElapsedMilliseconds).ToString("mm\\:ss"));
                        }

                        if (!Player.CallerRCON(chatClient))
                        {
                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                        }
                        else
                        {
                            Chat.SendRCONMsg(chatClient, dt1);
                        }

                        // After a reload every user's strings and the civics descriptions are
                        // rebuilt from the new configuration.
                        Updates.UpdateAllUserStrings();
                        Updates.UpdateCivicsDescriptions();
                    }
                }
            }
            else
            {
                // Sent through Errors.Error to players and through SendRCONError to the RCON
                // branch; nothing else changes.
                var dt1 = Textual.LocalizeStr("Your tag configuration file contains errors, reload aborted.");

                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmdName, null, null, dt1, null);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmdName, dt1, null, null);
                }
            }
        }

        /* 
            RCON Cmd: /tag-config PlayerRole #33ffed true true false true true 100 12
        */

        [ChatSubCommand("tags", "Configures targeted chat tag.", "tag-config", ChatAuthorizationLevel.Admin)]
        public static void TagsTagConfig(IChatClient chatClient, string tagName, string color, 
            bool showInChat, bool showInUserTooltip, bool showInObjectives, bool showInUI, 
            int sizeInTooltip, int priority)
        {
            // Sets color, visibility flags, tooltip size and priority of one tag in one call.
            var cmdName = "tag-config";
            var tagNameSanitized = Format.TrimName(tagName);

            // The color is validated before the tag lookup, so an invalid color is reported even
            // for an unknown tag name.
            var colorSplit = Colors.ReturnHtmlColor(color);
            if (colorSplit == null)
            {
                Eco.Welbeto.Errors.ErrorColorInvalid(chatClient, cmdName, color, false);
                return;
            }
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // The color is upper-cased like in tag-color. All seven fields are set before
                    // one save, and sizeInTooltip and priority are stored as given.
                    targetTag.Color = colorSplit.ToUpper();
                    targetTag.ShowInChat = showInChat;
                    targetTag.Priority = priority;
                    targetTag.ShowInUserTooltip = showInUserTooltip;
                    targetTag.SizeInUserTooltip = sizeInTooltip;
                    targetTag.ShowInUI = showInUI;
                    targetTag.ShowInObjectives = showInObjectives;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("{0} tag configuration changed.", Style.FormatSingleTag(targetTag));

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        // The RCON branch gets the shared tagChanged text; players see the
                        // re-rendered tag.
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
            else if (targetTag == null) Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /tag-show "Role"
        */

        [ChatSubCommand("tags", "Displays chat tag configuration.", "tag-show", ChatAuthorizationLevel.Admin)]
        public static void TagsTagDisplay(User user, string tagName)
        {
            // Builds a rich-text info box describing one tag. It takes a User, so the box can only
            // go to an online player.
            var cmdName = "tag-show";
            var tagNameSanitized = Format.TrimName(tagName);
            var chatTag = Data.GetChatTag(tagNameSanitized);

            if (chatTag != null)
            {
                // Localized labels for each row; each is combined with a value in the rows built
                // below.
                string dt1 = Textual.LocalizeStr("Tag name"), dt2 = Textual.LocalizeStr("Tag color"),
                    dt3 = Textual.LocalizeStr("Tag looks"), dt4 = Textual.LocalizeStr("ShowInChat"),
                    dt5 = Textual.LocalizeStr("TextInChat"),
                    dt6 = Textual.LocalizeStr("ShowInUserTooltip"), dt7 = Textual.LocalizeStr("SizeInUserTooltip"),
                    dt8 = Textual.LocalizeStr("TooltipText"),
                    dt9 = Textual.LocalizeStr("ShowInObj"), dt10 = Textual.LocalizeStr("TextInOBj"),
                    dt11 = Textual.LocalizeStr("ShowInUI"), dt12 = Textual.LocalizeStr("TextInUI"),
                    dt13 = Textual.LocalizeStr("Priority"), dt14 = Textual.LocalizeStr("Type"),
                    dt15 = Textual.LocalizeStr("<u>Members</u>"), dt16 = Textual.LocalizeStr("<u>Visble on Members</u>");
                var dt17 = Textual.LocalizeStr("<u>Hidden on Members</u>");

                var colorString = chatTag.Color;
                var uiTag = Style.FormatSingleTag(chatTag);
                // Three member lists formatted by Style helpers; the list of all members depends
                // on the tag's Type.
                var members = Style.FormatTypeTagMembers(chatTag, chatTag.Type, 4);
                var membersHidden = Style.FormatTypeTagHiddenMembers(chatTag, 4);
                var membersVisible = Style.FormatTypeTagVisibleMembers(chatTag, 4);
                var warning = Textual.LocalizeFormat("{0}Warning:{1} This tag is hidden globally via its properties " +
                                                     "like ShowInChat, Tooltips, UI, Objectives, its visibility " +
                                                     "won't apply to users, despite them listed below.{2}",
                    "<size=18>" + "<color=yellow>", "</color>", "</size>");
                // When TextInChat is empty, this falls back to the tagName argument as typed, not
                // to the sanitized or stored name.
                var textInChat = string.IsNullOrEmpty(chatTag.TextInChat) ? tagName : chatTag.TextInChat;

                // Null member lists become empty strings so AppendLine writes a blank line.
                if (members == null) { members = string.Empty; }
                if (membersHidden == null) { membersHidden = string.Empty; }

                StringBuilder toTip = new StringBuilder();
                // Each row pairs a white label with a yellow value through
                // Format.TextDisplayColumn, and empty lines separate the groups.
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt1 + ": </color>", 1,
                    "<color=yellow>" + chatTag.TagName + "</color></size>", 1, ""));
                // The color row shows the code in its own color, for example
                // <color=#FDE698>#FDE698</color>.
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt2 + ": </color>", 2,
                    "<color=" + colorString + ">" + colorString + "</color>", 1, ""));
                toTip.AppendLine("");
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt3 + ": </color>", 2,
                    "</color>" + uiTag, 1, ""));
                toTip.AppendLine("");
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt4 + ": </color>", 2,
                    "<color=yellow>" + chatTag.ShowInChat + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt5 + ": </color>", 2,
                    "<color=yellow>" + textInChat + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt6 + ": </color>", 1,
                    "<color=yellow>" + chatTag.ShowInUserTooltip + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt7 + ": </color>", 1,
                    "<color=yellow>" + chatTag.SizeInUserTooltip + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt8 + ": </color>", 1,
                    "<color=yellow>" + chatTag.TooltipText + "</color></size>", 1, ""));
                toTip.AppendLine("");
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt9 + ": </color>", 1,
                    "<color=yellow>" + chatTag.ShowInObjectives + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt11 + ": </color>", 2,
                    "<color=yellow>" + chatTag.ShowInUI + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt12 + ": </color>", 2,
                    "<color=yellow>" + chatTag.TextInUI + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt10 + ": </color>", 2,
                    "<color=yellow>" + chatTag.TextInObjectives + "</color></size>", 1, ""));
                toTip.AppendLine("");
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt13 + ": </color>", 2,
                    "<color=yellow>" + chatTag.Priority + "</color></size>", 1, ""));
                toTip.AppendLine(Format.TextDisplayColumn("<size=22><color=white>" + dt14 + ": </color>", 2,
                    "<color=yellow>" + chatTag.Type + "</color></size>", 1, ""));
                toTip.AppendLine("");

                // The warning is added when any of the four visibility flags is false. For
                // example, ShowInChat false with the other three true still adds it.
                if (!chatTag.ShowInChat || !chatTag.ShowInUI || !chatTag.ShowInObjectives ||
                    !chatTag.ShowInUserTooltip)
                {
                    toTip.AppendLine(warning);
                    toTip.AppendLine("");
                }

                // Member sections follow: all members, those it is visible on, and those it is
                // hidden on.
                toTip.AppendLine("<size=22><color=white>" + dt15 + ": </color>" + "</size>");
                toTip.AppendLine(members);
                toTip.AppendLine("");
                toTip.AppendLine("<size=22><color=white>" + dt16 + ": </color>" + "</size>");
                toTip.AppendLine(membersVisible);
                toTip.AppendLine("");
                toTip.AppendLine("");
                toTip.AppendLine("<size=22><color=white>" + dt17 + ": </color>" + "</size>");
                toTip.AppendLine(membersHidden);

                // Shown only when the user is online; an offline caller gets no output.
                if (Player.IsOnline(user))
                {
                    var uiTagInPlain = Style.FormatSingleTag(chatTag);
                    user.Player.LargeInfoBox(Textual.Localize(uiTagInPlain), toTip.ToStringLoc(), null);
                }
            }
            else if (chatTag == null) Errors.ErrorChatTagNotExists(user, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /tag-Space false true
        */

        [ChatSubCommand("tags", "Adds or removes space in chat between tag and name.", "tag-Space", ChatAuthorizationLevel.Admin)]
        public static void TagsTagSpace(IChatClient chatClient, bool addSpaceInChat, bool AddSpaceInUI)
        {
            {
                // Two global settings, not per tag, so every user's strings are rebuilt after the
                // save.
                lock (ChatTagsDirector.configSaveLocker)
                {
                    ChatTagsDirector.Config.SpaceBetweenTagAndNameChat = addSpaceInChat;
                    ChatTagsDirector.Config.SpaceBetweenTagAndNameUI = AddSpaceInUI;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateAllUserStrings();
                    // The same text goes to both reply branches.
                    var dt1 = Textual.LocalizeStr("Changed space user string setting.");

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt1);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
        }

        /*
            RCON Cmd: /tag-TextInChat "PlayerRole" "Rolekek"
        */

        [ChatSubCommand("tags", "Alters tag's text that appears in chat.", "tag-TextInChat", ChatAuthorizationLevel.Admin)]
        public static void TagsTagTextInChat(IChatClient chatClient, string tagName, string textInChat)
        {
            // Sets the text a tag shows in chat.
            var cmdName = "tag-TextInChat";
            var tagNameSanitized = Format.TrimName(tagName);
            // The new text is sanitized the same way as names before being stored.
            textInChat = Format.TrimName(textInChat);

            var user = PlayerUtils.GetUserByName(chatClient.Name);
            var chatTag = Data.GetChatTag(tagNameSanitized);

            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // Stored as given after sanitizing, with no length or emptiness check.
                    chatTag.TextInChat = textInChat;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);
                    var dt1 = Textual.LocalizeStr("Tag's text in chat has been changed.");
                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt1);
                    }
                }
            }
        }

        /*
            RCON Cmd: /tag-Description "PlayerRole" "Whatever string"
        */

        [ChatSubCommand("tags", "Alters tag's description that appears on mouse hover.", "tag-Description", ChatAuthorizationLevel.Admin)]
        public static void TagsTagDescription(IChatClient chatClient, string tagName, string description)
        {
            // Sets the text shown when hovering over a tag.
            var cmdName = "tag-Description";
            var tagNameSanitized = Format.TrimName(tagName);
            // Sanitized with the same helper as tag names.
            description = Format.TrimName(description);

            var user = PlayerUtils.GetUserByName(chatClient.Name);
            var chatTag = Data.GetChatTag(tagNameSanitized);
            if (chatTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // Stored in RoleDescriptionOnHover, then saved and the tag config refreshed.
                    chatTag.RoleDescriptionOnHover = description;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(chatTag);

                    var dt1 = Textual.LocalizeStr("Tag's description has been changed.");
                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt1);
                    }
                }
            }
        }

        /*
            RCON Cmd: /tag-UI "PlayerRole" true true false "TestTag" "Whatever"
        */

        [ChatSubCommand("tags", "Configures UI properties of the selected chat tag.", "tag-UI", ChatAuthorizationLevel.Admin)]
        public static void TagsTagUI(IChatClient chatClient, string tagName, bool showInChat, bool showInUI, bool showInObjectives,
            string textInUI = "", string textInObjectives = "")
        {
            // Sets the chat, UI and objectives visibility flags, plus optional UI and objectives
            // texts.
            var cmdName = "tag-UI";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // All three flags are always written, whether or not the optional texts were
                    // given.
                    targetTag.ShowInChat = showInChat;
                    targetTag.ShowInObjectives = showInObjectives;
                    targetTag.ShowInUI = showInUI;

                    // Blank or whitespace text leaves the stored value unchanged, so the ""
                    // defaults mean "keep". Non-blank text is trimmed, so "  Builder " becomes
                    // "Builder".
                    if (!string.IsNullOrWhiteSpace(textInUI))
                    {
                        targetTag.TextInUI = textInUI.Trim();
                    }

                    if (!string.IsNullOrWhiteSpace(textInObjectives))
                    {
                        targetTag.TextInObjectives = textInObjectives.Trim();
                    }

                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("{0} tag configuration changed.", Style.FormatSingleTag(targetTag));

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                    Updates.UpdateCivicsDescriptions();
                    // Runs last, after the civics refresh, to rebuild the visual part of every
                    // user's strings.
                    Updates.UpdateAllUserStringsVisualOnly();
                }
            }
            else if (targetTag == null) Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /tag-tooltip "PlayerRole" true 17 false "TestTag" "Seemless"
        */

        [ChatSubCommand("tags", "Configures tooltip properties of the selected chat tag.", "tag-Tooltip", ChatAuthorizationLevel.Admin)]
        public static void TagsTagTooltip(IChatClient chatClient, string tagName, bool showInTooltip, int sizeInTooltip, bool thickenFontTooltip, string textInTooltip = "")        {
            // Sets tooltip visibility, size and optional text for a tag, plus the shared
            // thick-font setting.
            var cmdName = "tag-tooltip";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // Same blank rule as tag-UI: whitespace-only text keeps the current tooltip
                    // text.
                    if (!string.IsNullOrWhiteSpace(textInTooltip))
                    {
                        targetTag.TooltipText = textInTooltip.Trim();
                    }
                    // ThickenFontInTooltips is a global setting, so this call changes it for every
                    // tag, not just the named one.
                    ChatTagsDirector.Config.ThickenFontInTooltips = thickenFontTooltip;
                    targetTag.ShowInUserTooltip = showInTooltip;
                    // The size is stored as given, with no range check in this command.
                    targetTag.SizeInUserTooltip = sizeInTooltip;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("{0} tag configuration changed.",
                        Style.FormatSingleTag(targetTag));

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
            else if (targetTag == null) Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /tag-TxtTooltip "PlayerRole" "TestTag"
        */

        [ChatSubCommand("tags", "Sets custom tooltip text.", "tag-TxtTooltip", ChatAuthorizationLevel.Admin)]
        public static void TagsTagTxtTooltip(IChatClient chatClient, string tagName, string textInTooltip)
        {
            // Sets a tag's tooltip text directly.
            var cmdName = "tag-TxtTooltip";
            var tagNameSanitized = Format.TrimName(tagName);
            // Unlike tag-Tooltip, the trimmed text is stored even when empty, so "" clears it.
            textInTooltip = textInTooltip.Trim();
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    targetTag.TooltipText = textInTooltip;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("{0} tag configuration changed.",
                        Style.FormatSingleTag(targetTag));

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
            else if (targetTag == null) Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /tag-SetOnDutyTag "OnDuty"
        */

        [ChatSubCommand("tags", "Sets default OnDuty tag.", "tag-SetOnDutyTag", ChatAuthorizationLevel.Admin)]
        public static void TagsTagSetOnDuty(IChatClient chatClient, string tagName)
        {
            // Chooses which tag the onduty and offduty commands toggle.
            var cmdName = "tag-SetOnDutyTag";
            var tagNameSanitized = Format.TrimName(tagName);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag != null)
            {
                lock (ChatTagsDirector.configSaveLocker)
                {
                    // Stores the tag's own TagName rather than the typed text, so the setting
                    // keeps the tag's stored casing.
                    ChatTagsDirector.Config.OnDutyTag = targetTag.TagName;
                    ConfigFiles.SaveConfig();
                    var dt1 = Textual.LocalizeFormat("{0} tag set as default OnDuty/OffDuty tag.",
                        Style.FormatSingleTag(targetTag));
                    var dt2 = Textual.LocalizeFormat("{0} tag set as default OnDuty/OffDuty tag.", targetTag.TagName);

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt2);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
            else if (targetTag == null) Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
        }

        /*
            RCON Cmd: /onduty
        */

        [ChatSubCommand("tags", "Toggles on-duty tag to visible.", "onduty", ChatAuthorizationLevel.Admin)]
        public static void TagsTagOnDuty(User user)
        {
            // Makes the configured on-duty tag visible on the caller again.
            var cmdName = "onduty";
            var defaultTagName = ChatTagsDirector.Config.OnDutyTag;
            var thisMember = Player.CreateMember(user);

            // A null OnDutyTag means no tag has been chosen; tag-SetOnDutyTag sets it.
            if (defaultTagName == null)
            {
                Errors.ErrorDefaultOnDutyTagNotInSettings(user, cmdName);
                return;
            }

            // The stored name is resolved again; if that tag was deleted, the lookup returns null.
            var tagToProcess = Data.GetChatTag(defaultTagName);

            if (tagToProcess == null)
            {
                Errors.ErrorDefaultOnDutyTagNotFound(user, cmdName);
                return;
            }

            // On duty means not hidden. The caller must currently be in HideForMembers; otherwise
            // the tag is already visible and an error is sent.
            if (!tagToProcess.HideForMembers.Contains(thisMember))
            {
                Errors.ErrorChatTagNotHidden(user, cmdName, tagToProcess.TagName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // The confirmation is sent before the hidden entry is removed and saved.
                    var dt1 = Textual.LocalizeFormat("Tag {0} will be visible on you again.",
                        Style.FormatSingleTag(tagToProcess));
                    Chat.SendPlayerConf(user, dt1);
                    tagToProcess.RemoveHiddenMember(thisMember);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(tagToProcess);
                    Updates.UpdateCivicsDescriptions();
                }
            }
        }

        /*
            RCON Cmd: /offduty
        */

        [ChatSubCommand("tags", "Toggles on-duty tag to hidden.", "offduty", ChatAuthorizationLevel.Admin)]
        public static void TagsTagOffDuty(User user)
        {
            // Hides the configured on-duty tag on the caller.
            var cmdName = "offduty";
            var defaultTagName = ChatTagsDirector.Config.OnDutyTag;
            var thisMember = Player.CreateMember(user);

            if (defaultTagName == null)
            {
                Errors.ErrorDefaultOnDutyTagNotInSettings(user, cmdName);
                return;
            }

            var tagToProcess = Data.GetChatTag(defaultTagName);

            if (tagToProcess == null)
            {
                Errors.ErrorDefaultOnDutyTagNotFound(user, cmdName);
                return;
            }

            // A caller already in HideForMembers gets ErrorChatTagAlreadyHidden, and nothing
            // changes.
            if (tagToProcess.HideForMembers.Contains(thisMember))
            {
                Errors.ErrorChatTagAlreadyHidden(user, cmdName, tagToProcess.TagName);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    var dt1 = Textual.LocalizeFormat("Tag {0} will be hidden on you.",
                        Style.FormatSingleTag(tagToProcess));
                    Chat.SendPlayerConf(user, dt1);
                    // The member built from the caller is added as hidden, then saved and the tag
                    // config refreshed.
                    tagToProcess.AddHiddenMember(thisMember);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(tagToProcess);
                    Updates.UpdateCivicsDescriptions();
                }
            }
        }

        /*
            RCON Cmd: /tag-EnableSelfSystem true
        */

        [ChatSubCommand("tags", "Enables or disables self assignable tags.", "tag-EnableSelfSystem", ChatAuthorizationLevel.Admin)]
        public static void TagsEnableSelfSystem(IChatClient chatClient, bool enable)
        {
            // Turns the self-assignable tag system on or off.
            var user = PlayerUtils.GetUser(chatClient.Name);

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // A global switch that tag-Me and tag-DelMe read before any other check.
                    ChatTagsDirector.Config.SelfAssignableTagsEnabled = enable;
                    ConfigFiles.SaveConfig();

                    if (!Player.CallerRCON(chatClient))
                    {
                        // Players get a confirmation naming the property through nameof, together
                        // with its new value.
                        Chat.SendPlayerConfProperty(user, nameof(ChatTagsDirector.Config.SelfAssignableTagsEnabled), enable);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, Textual.LocalizeStr("Settings changed."));
                    }
                }
            }
        }

        /*
            Cmd: /tag-Me NameOfTag (players only: the caller is the user)
        */

        [ChatSubCommand("tags", "Grants self-assignable chat tag to the user.", "tag-Me", ChatAuthorizationLevel.User)]
        public static void TagsTagMe(User chatClient, string tagName)
        {
            // Lets a player take a tag marked self-assignable. The User parameter is named
            // chatClient, and the user is looked up again by that name.
            var cmdName = "tag-Me";
            var user = PlayerUtils.GetUser(chatClient.Name);
            var tagNameSanitized = Format.TrimName(tagName);
            var thisMember = Player.CreateMember(user);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            // If Config is null, this guard is skipped and the remaining checks still run.
            if (ChatTagsDirector.Config != null && !ChatTagsDirector.Config.SelfAssignableTagsEnabled)
            {
                Errors.ErrorSelfTagNotEnabled(chatClient, cmdName);
                return;
            }

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // IsSelfAssignable is a per-tag flag set by tag-MakeSelfAssigned; tags without it are
            // refused.
            if (!targetTag.IsSelfAssignable)
            {
                chatClient.ErrorLocStr(Textual.LocalizeStr("This tag is not self assignable."));
                return;
            }

            // Even a tag marked self-assignable is refused when it is named "admin" in any casing.
            if (targetTag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorIsAdminTag(chatClient, cmdName);
                return;
            }

            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorAssignUserEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // An existing member gets ErrorUserAlreadyMember instead of a second entry.
            if (targetTag.Members.Contains((Member)user))
            {
                Errors.ErrorUserAlreadyMember(chatClient, cmdName, tagNameSanitized, user);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Adds, saves, refreshes the tag config and this user's strings, then
                    // refreshes civics descriptions.
                    targetTag.AddMember(thisMember);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    Updates.UpdateUserStrings(user);
                    var dt1 = Textual.LocalizeFormat("Tag {0} has been assigned to {1}.",
                        Style.FormatSingleTag(targetTag),
                        user.UILink());
                    var dt2 = Textual.LocalizeFormat("Tag {0} has been assigned to {1}.",
                        targetTag.TagName,
                        user.Name);

                    Updates.UpdateCivicsDescriptions();

                    // Both branches send the styled message; the plain variant is only logged.
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt1);
                    }
                    Log.LogMe(dt2);
                }
            }
        }

        /*
            Cmd: /tag-DelMe NameOfTag (players only: the caller is the user)
        */

        [ChatSubCommand("tags", "Removes self-assignable chat tag from the user.", "tag-DelMe", ChatAuthorizationLevel.User)]
        public static void TagsTagDelMe(User chatClient, string tagName)
        {
            // Lets a player drop a self-assignable tag they hold, with the same checks as tag-Me.
            var cmdName = "tag-DelMe";
            var user = PlayerUtils.GetUser(chatClient.Name);
            var tagNameSanitized = Format.TrimName(tagName);
            var thisMember = Player.CreateMember(user);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            // Same global switch as tag-Me; a null Config skips this guard.
            if (ChatTagsDirector.Config != null && !ChatTagsDirector.Config.SelfAssignableTagsEnabled)
            {
                Errors.ErrorSelfTagNotEnabled(chatClient, cmdName);
                return;
            }

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            if (!targetTag.IsSelfAssignable)
            {
                chatClient.ErrorLocStr(Textual.LocalizeStr("This tag is not self assignable."));
                return;
            }

            if (targetTag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorIsAdminTag(chatClient, cmdName);
                return;
            }

            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorAssignUserEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // The user, converted to Member, must already hold the tag.
            if (!targetTag.Members.Contains((Member)user))
            {
                Errors.ErrorUserNotMemberTag(chatClient, cmdName, tagNameSanitized, user);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Removes the member built from the looked-up user, then saves and refreshes
                    // the tag and this user's strings.
                    targetTag.RemoveMember(thisMember);
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    Updates.UpdateUserStrings(user);
                    var dt1 = Textual.LocalizeFormat("Tag {0} has been removed from {1}.",
                        Style.FormatSingleTag(targetTag),
                        user.UILink());
                    var dt2 = Textual.LocalizeFormat("Tag {0} has been removed from {1}.", 
                        targetTag.TagName, 
                        user.Name);

                    Updates.UpdateCivicsDescriptions();

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, dt1);
                    }
                    Log.LogMe(dt2);
                }
            }
        }

        /* 
            RCON Cmd: /tag-MakeSelfAssigned NameOfTag true
        */

        [ChatSubCommand("tags", "Adds or removes self assigned property from chat tag.", "tag-MakeSelfAssigned", ChatAuthorizationLevel.Admin)]
        public static void TagsTagMakeSelfAssigned(IChatClient chatClient, string tagName, bool makeSelfAssigned)
        {
            // Marks or unmarks a tag as self-assignable; the "admin" tag and EMGroup tags are
            // excluded.
            var cmdName = "tag-MakeSelfAssigned";
            var tagNameSanitized = Format.TrimName(tagName);
            var user = PlayerUtils.GetUser(chatClient.Name);
            var targetTag = Data.GetChatTag(tagNameSanitized);

            if (targetTag == null)
            {
                Errors.ErrorChatTagNotExists(chatClient, cmdName, tagNameSanitized);
                return;
            }

            // The "admin" tag, in any casing, can never be made self-assignable.
            if (targetTag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                Errors.ErrorIsAdminTag(chatClient, cmdName);
                return;
            }

            if (targetTag.Type == Config.TagType.EMGroup)
            {
                Errors.ErrorAssignUserEMGroupTag(chatClient, cmdName, tagNameSanitized);
                return;
            }

            lock (ChatTagsDirector.configSaveLocker)
            {
                {
                    // Only the IsSelfAssignable flag changes. Existing members keep the tag when
                    // it is unmarked.
                    targetTag.IsSelfAssignable = makeSelfAssigned;
                    ConfigFiles.SaveConfig();
                    Updates.UpdateTagConfig(targetTag);
                    var dt1 = Textual.LocalizeFormat("{0} tag configuration changed.",
                        Style.FormatSingleTag(targetTag));

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, dt1);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.tagChanged);
                    }
                    Updates.UpdateCivicsDescriptions();
                }
            }
        }
    }
}
