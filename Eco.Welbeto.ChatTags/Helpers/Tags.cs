/*
 * Prepares the configured chat tags and keeps the config consistent with them. ConfigureTags runs
 * a fixed sequence: add missing default tags, drop the "default" tag, sync the admin tag with
 * current admins, cache each tag's rendered strings through Style, copy EM group memberships into
 * matching tags, then refresh every user's strings. CheckCorrectTagProperties separately repairs
 * invalid colors and brackets. Changes are written with ConfigFiles.SaveConfig, in places under
 * ChatTagsDirector.configSaveLocker.
 */
using Eco.Core.Systems;
using Eco.EM.Framework;
using Eco.EM.Framework.Groups;
using Eco.Gameplay.Players;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Helpers;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.ChatTags.Helpers
{
    class Tags
    {

        /// <summary>
        /// Tags are created and their membership synced before UpdateAllUserStrings runs, so it is
        /// called with the cached strings already rebuilt.
        /// </summary>
        internal static void ConfigureTags()
        {
            CreateDefaultTags();
            RemoveDefault();
            UpdateAdmins();
            MakeTagStrings();
            AssignEmMemberships();
            Updates.UpdateAllUserStrings();
        }

        /// <summary>
        /// This method ensures each player tag parameters are defined.
        /// </summary>
        internal static void MakeTagStrings()
        {
            // Each tag gets five cached strings. The first FormatTagString call may repair invalid
            // colors or brackets on the tag, so the later calls for that tag use the repaired
            // values; nothing here saves them.
            if (Data.PlayerTagsNotNullOrEmpty())
            {
                foreach (ChatTag tag in ChatTagsDirector.Config.PlayerTags)
                {
                    tag.TagString = Style.FormatTagString(tag);
                    tag.ChatString = Style.FormatTagString(tag, formatForChat: true);
                    tag.TooltipString = Style.FormatTooltipString(tag);
                    tag.UIString = Style.FormatTagString(tag, formatForUI: true);
                    tag.ObjectivesString = Style.FormatTagString(tag, formatForObjectives: true);
                }
            }
        }

        /// <summary>
        /// Adds each admin user missing from the admin tag. It then removes non-admin users, judged
        /// by IsAdmin, from both the member list and the hidden list. The config is saved only when
        /// something changed.
        /// </summary>
        private static void UpdateAdmins()
        {
            bool saveConfig = false;
            ChatTag tag = Data.GetChatTag("admin");
            // The user list is captured before admins are added, so newly added admins are not
            // checked again in the removal loop.
            List<User> tagUsers = tag.GetAllTagUsers();
            foreach (User adminUser in UserManager.Admins)
            {
                if (adminUser != null && !tag.HasMember(adminUser))
                {
                    tag.AddMember(adminUser);
                    saveConfig = true;
                }
            }
            if (tagUsers.Any())
            {
                foreach (User user in tagUsers)
                {
                    if (!user.IsAdmin)
                    {
                        if (tag.HasMember(user))
                        {
                            tag.RemoveMember(user);
                            saveConfig = true;
                        }
                        if (tag.HasHiddenMember(user))
                        {
                            tag.RemoveHiddenMember(user);
                            saveConfig = true;
                        }
                    }
                }
            }
            if (saveConfig)
            {
                ConfigFiles.SaveConfig();
            }
        }

        /// <summary>
        /// The EMGroup check only decides whether the loop runs at all. Inside it, every tag whose
        /// name matches a non-admin, non-empty EM group, ignoring case, has its members replaced by
        /// that group's users. The config is saved once for each match, under the save lock.
        /// </summary>
        internal static void AssignEmMemberships()
        {
            if (Data.PlayerTagsNotNullOrEmpty())
            {
                if (ChatTagsDirector.Config.PlayerTags.Any(t => t.Type == Config.TagType.EMGroup))
                {
                    foreach (ChatTag tag in ChatTagsDirector.Config.PlayerTags)
                    {
                        foreach (var group in GroupsManager.Data.Groups)
                        {
                            if (!group.GroupName.Equals("admin", StringComparison.OrdinalIgnoreCase) && group.GroupUsers.Any() &&
                                tag.TagName.Equals(group.GroupName, StringComparison.OrdinalIgnoreCase))
                            {
                                tag.SetMembers(Player.CreateMembersRange(group.GroupUsers));
                                lock (ChatTagsDirector.configSaveLocker)
                                {
                                    ConfigFiles.SaveConfig();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates default Tags not already existing in the config.
        /// </summary>
        private static void CreateDefaultTags()
        {
            // Only defaults whose name is not already present are created, so existing tags keep
            // their edited values.
            foreach (ChatTag tag in Config.defaultTags)
            {
                if (!Data.TagExists(tag.TagName))
                {
                    Data.CreateNewTag(tag);
                }
            }
        }
        /// <summary>
        /// This method removes the default tag which is not used in this addon.
        /// Done for cleann up purposes.
        /// </summary>
        private static void RemoveDefault()
        {
            // The "default" tag is removed from PlayerTags in memory only; this method does not
            // save the config.
            if (Data.TagExists("default"))
            {
                ChatTag tag = Data.GetChatTag("default");
                if (tag != null)
                {
                    ChatTagsDirector.Config.PlayerTags.Remove(tag);
                }
            }
        }

        /// <summary>
        /// Used to remove admin tags if Admin tag is globally disabled
        /// </summary>
        /// <param name="tag">The ChatTag to check if its the Admin tag.</param>
        /// <returns>True/False depending on the globaldisable option and if its the admin tag.</returns>
        internal static bool IsAdminTagGloballyDisabled(ChatTag tag)
        {
            // Returns false when the config is null. The admin tag is matched by name, ignoring
            // case.
            return ChatTagsDirector.Config != null && ChatTagsDirector.Config.GloballyDisableAdminTag && tag.TagName.Equals("Admin", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This method corrects values when they are not set correctly in the config.
        /// </summary>
        internal static void CheckCorrectTagProperties()
        {
            // Applies the same color and bracket rules as FormatTagString, but reports problems
            // through the dedicated error methods and saves the config once at the end when any
            // tag was repaired.
            HashSet<ChatTag> tags = Data.GetAllTags();
            bool hasAllTags = tags != null && tags.Count > 0;

            bool save = false;
            if (hasAllTags)
            {
                foreach (ChatTag tag in tags)
                {
                    string tagColor = Colors.ReturnHtmlColor(tag.Color);
                    string bracketColor = Colors.ReturnHtmlColor(tag.BracketColor);
                    string underlineColor = Colors.ReturnHtmlColor(tag.UnderlineColor);
                    int brackets = tag.Brackets.Length;
                    if (tagColor == null)
                    {
                        Errors.ErrorConsoleWrongColorValue(tag.TagName, tag.Color);
                        save = true;
                        tag.Color = "#FFFF00";
                    }
                    if (bracketColor == null)
                    {
                        Errors.ErrorConsoleWrongBracketsColorValue(tag.TagName, tag.BracketColor);
                        save = true;
                        tag.BracketColor = "#FDE698";
                    }
                    if (underlineColor == null)
                    {
                        Errors.ErrorConsoleWrongUnderlineColorValue(tag.TagName, tag.UnderlineColor);
                        save = true;
                        tag.UnderlineColor = "#FDE698";
                    }
                    // A Brackets length of zero or more than two resets the value to "[]",
                    // mirroring the one-or-two character rule used when formatting.
                    if (brackets <= 0 || brackets > 2)
                    {
                        Errors.ErrorConsoleWrongBracketsValue(tag.TagName, tag.Brackets);
                        save = true;
                        tag.Brackets = "[]";
                    }
                }
                if (save)
                {
                    lock (ChatTagsDirector.configSaveLocker)
                    {
                        ConfigFiles.SaveConfig();
                    }
                }
            }
        }
    }
}
