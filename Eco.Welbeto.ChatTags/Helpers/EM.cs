using Eco.EM.Framework.Data;
using Eco.EM.Framework.Groups;
using System;
using System.Collections.Generic;
using System.Linq;
using static Eco.Welbeto.ChatTags.Config;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;

namespace Eco.Welbeto.ChatTags.Helpers
{
    internal class EM
    {
        public static HashSet<Group> GetGroups()
        {
            // A snapshot, so later group changes do not show up in it.
            return GroupsManager.Data.Groups.ToHashSet();
        }

        public static Group GetGroup(string groupName)
        {
            // Case-insensitive. Returns null when no group has that name.
            return GroupsManager.Data.Groups.FirstOrDefault(x => x.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Attempts to retrieve any new EM groups, other than the default group, and create a new tag for said groups.
        /// </summary>

        public static HashSet<ChatTag> GetNewTags()
        {
            var groupNames = GetGroupNames();
            var tagNames = Data.GetTagNames();
            HashSet<ChatTag> resultNewTags = new();

            // Names are compared ignoring case, so a group with an existing tag of any casing is
            // skipped.
            var newNames = groupNames.Where(x => !x.EqualsAny(StringComparer.OrdinalIgnoreCase, tagNames));
            if (newNames != null && newNames.Any())
            {
                List<string> listOfPossibleNewTags = newNames.ToList();
                // The "default" group never gets a tag.
                listOfPossibleNewTags.RemoveAll(x => x.Equals("default", StringComparison.OrdinalIgnoreCase));
                listOfPossibleNewTags.ForEach(n =>
                {
                    // The name is re-cased with ToTitleCase. Later lookups ignore case, so the tag
                    // still matches its group.
                    resultNewTags.Add(new ChatTag { TagName = n.ToTitleCase(), ShowInChat = true, Type = TagType.EMGroup });
                });

                return resultNewTags;
            }

            // Returns null, not an empty set, when no new names exist. If the only new name was
            // "default", the result is an empty set instead.
            return null;
        }

        /// <summary>
        /// Returns Tag names that are marked EMGroup but that are no longer in EM.
        /// </summary>
        public static HashSet<ChatTag> GetObsoleteTags()
        {
            var groupNames = GetGroupNames();
            // The "admin" tag is never reported as obsolete, even without a matching group.
            return Data.GetAllTags().Where(x => !x.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase) && !x.TagName.EqualsAny(StringComparer.OrdinalIgnoreCase, groupNames) && x.Type == TagType.EMGroup).ToHashSet();
        }

        /// <summary>
        /// Get all group names from EM.
        /// </summary>
        public static HashSet<string> GetGroupNames()
        {
            return GetGroups().Select(x => x.GroupName).ToHashSet();
        }
    }
}
