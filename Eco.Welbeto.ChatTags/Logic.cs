/*
 * Keeps the saved tag list in step with EM groups and with each tag's hidden members, then saves
 * the changes. UpdateSaveTags reads the groups, merges new tags and drops obsolete ones, and adds
 * any HideForMembers entry that is missing from Members. Only when something changed does it save
 * and refresh users, under configSaveLocker. AddSaveTag and RemoveSaveTag each handle one
 * group-named tag and skip the reserved names admin and default. The EM assign and unassign hooks
 * forward to Updates.UpdateTagMembership.
 */
using static Eco.Welbeto.ChatTags.ChatTagsDirector;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Welbeto.Helpers;
using System.Runtime.CompilerServices;

using Eco.Shared.Utils;

namespace Eco.Welbeto.ChatTags
{
    using EM = Eco.Welbeto.ChatTags.Helpers.EM;

    internal static class Logic
    {
        #region config management
        public static void UpdateSaveTags()
        {
            EM.GetGroups();
            var existingTags = Data.GetAllTags();

            bool savechanges = false;
            bool updateUsers = false;

            var newTags = EM.GetNewTags();
            var obsoleteTags = EM.GetObsoleteTags();

            // A null or empty list is skipped; each new tag is added both to the local list and to
            // Config.PlayerTags.
            if (newTags != null && newTags.Count > 0)
            {
                newTags.ForEach(x => existingTags.Add(x));
                newTags.ForEach(t => ChatTagsDirector.Config.PlayerTags.Add(t));
                savechanges = true; updateUsers = false; // no need to update users, as this tag doesn't have users assigned on creation

                Style.ConsoleDisplayRemovedAddedTags(Style.DisplayRemovedAdded.Added, newTags);
            }

            // An obsolete tag leaves both lists and sets updateUsers as well as savechanges.
            if (obsoleteTags != null && obsoleteTags.Count > 0)
            {
                obsoleteTags.ForEach(x => existingTags.Remove(x));

                obsoleteTags.ForEach(t => ChatTagsDirector.Config.PlayerTags.Remove(t));
                updateUsers = true; savechanges = true;

                Style.ConsoleDisplayRemovedAddedTags(Style.DisplayRemovedAdded.Removed, obsoleteTags);
            }

            foreach (ChatTag tag in ChatTagsDirector.Config.PlayerTags)
            {
                // in case any user should be automatically hidden
                if (tag != null && tag.HideForMembers != null && tag.HideForMembers.Any())
                {
                    foreach (var p in tag.HideForMembers)
                    {
                        // Only entries that are absent get added, so a repeated run adds no
                        // duplicates and does not force another save.
                        if (!tag.Members.Contains(p))
                        {
                            tag.Members.Add(p);
                            savechanges = true;
                        }
                    }
                }
            }

            // Returns without writing anything when neither flag is set, for example when no
            // groups changed and every hidden member is already a member.
            if (!savechanges && !updateUsers) return;

            // Uses the same lock as AddSaveTag and RemoveSaveTag, so saving and refreshing users
            // do not overlap with those edits to PlayerTags.
            lock (configSaveLocker)
            {
                ConfigFiles.SaveConfig();
                Updates.UpdateGlobalUsersWithTags();
            }
        }

        /// <summary>
        /// Creates a chat-visible EMGroup tag with a title-cased name after Format.TrimName; a
        /// reserved or existing name returns silently without saving.
        /// </summary>
        internal static void AddSaveTag(string tagName)
        {
            tagName = Format.TrimName(tagName);

            if (tagName.Equals("admin", StringComparison.OrdinalIgnoreCase)) return;
            if (tagName.Equals("default", StringComparison.OrdinalIgnoreCase)) return;
            if (Data.TagExists(tagName)) return;
            
            var tag = new ChatTag
            {
                TagName = tagName.ToTitleCase(),
                ShowInChat = true,
                Type = Config.TagType.EMGroup
            };

            // All five display strings are built from the tag's properties before it joins
            // PlayerTags, so the saved entry already carries its formatted text.
            lock (configSaveLocker)
            {
                tag.TagString = Style.FormatTagString(tag);
                tag.TooltipString = Style.FormatTooltipString(tag);
                tag.UIString = Style.FormatTagString(tag, formatForUI: true);
                tag.ChatString = Style.FormatTagString(tag, formatForUI: false, formatForChat: true);
                tag.ObjectivesString = Style.FormatTagString(tag, formatForUI: false, formatForChat: false, formatForObjectives: true);
                
                ChatTagsDirector.Config.PlayerTags.Add(tag);

                ConfigFiles.SaveConfig();
            }
        }

        /// <summary>
        /// Unlike AddSaveTag, a missing tag is reported to the console instead of being ignored.
        /// </summary>
        internal static void RemoveSaveTag(string tagName)
        {
            tagName = Format.TrimName(tagName);
            if (tagName.Equals("admin", StringComparison.OrdinalIgnoreCase)) return;
            if (tagName.Equals("default", StringComparison.OrdinalIgnoreCase)) return;

            if (!Data.TagExists(tagName))
            {
                Errors.ErrorConsoleEMTagCantDelete(tagName);
                return;
            }

            ChatTag tag = Data.GetChatTag(tagName);

            lock (configSaveLocker)
            {
                ChatTagsDirector.Config.PlayerTags.Remove(tag);

                // Refreshes all user strings, then refreshes each user of the removed tag, which
                // by this point is no longer in PlayerTags.
                Updates.UpdateAllUserStrings();
                tag.GetAllTagUsers().ForEach(Updates.UpdateUserStrings);
                ConfigFiles.SaveConfig();
            }
        }
        #endregion

        #region EM based tags management
        /// <summary>
        /// Both hooks receive a group name and a player name and pass them to UpdateTagMembership,
        /// with Remove here and Add below.
        /// </summary>
        internal static void EMTagUnassigned(string group, string playername)
        {
            Updates.UpdateTagMembership(group, playername, Config.TagUpdateType.Remove);
        }
        internal static void EMTagAssigned(string group, string playername)
        {
            Updates.UpdateTagMembership(group, playername, Config.TagUpdateType.Add);
        }

        #endregion
    }
}
