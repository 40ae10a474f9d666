/*
 * Reads the chat tags held in ChatTagsDirector.Config.PlayerTags and works out which tags a user
 * holds, combining manually assigned tags with tags tied to EM groups the user belongs to.
 * GetAllTags copies PlayerTags into a new set each time it is called, so every lookup sees the
 * config as it stands at call time. GetUserChatTags is the central path: HasAnyEmTag, both
 * HasSpecificTag overloads and GetTagsOfTypeUser call it and then filter its result. CreateNewTag
 * appends to the config list only when no tag with the same name exists, ignoring case.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Core.Utils.Logging;
using Eco.EM.Framework.Groups;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static Eco.Welbeto.ChatTags.Config;

namespace Eco.Welbeto.ChatTags.Helpers
{
    internal class Data
    {
        /// <summary>
        /// Shared copy of all tags, reassigned by GetUserChatTags, GetChatTag, TagExists and
        /// GetTagNames whenever they run.
        /// </summary>
        private static HashSet<ChatTag> tags;

        /// <summary>
        /// Keeps only members whose name resolves to a user through UserManager.FindUserByName;
        /// members with unknown names are dropped.
        /// </summary>
        internal static ThreadSafeHashSet<Member> GetAllMembersWithTags()
        {
            ThreadSafeHashSet<Member> membersResult = new();
            foreach (var tag in ChatTagsDirector.Config.PlayerTags)
            {
                foreach (var member in tag.Members)
                {
                    if (UserManager.FindUserByName(member.Name) != null)
                    {
                        membersResult.Add(member);
                    }
                }
            }

            return membersResult;
        }

        internal static HashSet<ChatTag> GetAllEmTags()
        {
            var allTags = GetAllTags();
            // The Any checks only return an empty set early; the Where filter alone gives the same
            // result.
            return (!allTags.Any() || !allTags.Any(t => t.Type == TagType.EMGroup)) ? new() : allTags.Where(t => t.Type == TagType.EMGroup).ToHashSet();
        }

        internal static bool HasAnyEmTag(User user)
        {
            return GetUserChatTags(user).Any(t => t.Type == TagType.EMGroup);
        }

        internal static bool HasSpecificTag(User user, ChatTag tag)
        {
            return GetUserChatTags(user).Any(t => t.TagName == tag.TagName);
        }

        internal static bool HasSpecificTag(User user, string tagName)
        {
            // Unlike the ChatTag overload above, which compares names exactly, this one ignores
            // case, so "admin" matches a tag named "Admin".
            return GetUserChatTags(user).Any(t => t.TagName.Equals(tagName, StringComparison.OrdinalIgnoreCase));
        }

        internal static HashSet<ChatTag> GetTagsOfTypeUser(User user, TagType type)
        {
            var allTags = GetUserChatTags(user);
            return (!allTags.Any() || !allTags.Any(t => t.Type == type)) ? new() : allTags.Where(t => t.Type == type).ToHashSet();
        }

        internal static bool PlayerTagsNotNullOrEmpty()
        {
            // Checks Config and PlayerTags for null before counting, so it returns false for a
            // missing config or an empty list.
            if (ChatTagsDirector.Config != null && ChatTagsDirector.Config.PlayerTags != null && ChatTagsDirector.Config.PlayerTags.Count > 0)
            {
                return true;
            }

            return false;
        }

        internal static void CreateNewTag(string tagName, TagType type)
        {
            // The duplicate check ignores case, so creating "Mods" when "mods" exists does nothing
            // and reports nothing.
            if (!TagExists(tagName))
            {
                var newTag = new ChatTag
                {
                    TagName = tagName,
                    Type = type
                };

                ChatTagsDirector.Config.PlayerTags.Add(newTag);
            }
        }

        internal static void CreateNewTag(ChatTag tag)
        {
            if (!TagExists(tag.TagName))
            {
                ChatTagsDirector.Config.PlayerTags.Add(tag);
            }
        }

        /// <summary>
        /// Gets the given user's associated Tags.
        /// </summary>
        public static HashSet<ChatTag> GetUserChatTags(User targetUser)
        {
            // Refreshes the shared copy so that it can be passed to Style.ChatTagEnsureProperAdmin
            // below.
            tags = GetAllTags();

            HashSet<ChatTag> userCandidateTags = new();

            var userManualTags = GetUserManualTags(targetUser);
            var userEmTags = GetUserEMTags(targetUser);

            if (userManualTags != null && userManualTags.Count > 0)
            {
                userCandidateTags.AddRange(userManualTags);
            }

            if (userEmTags != null && userEmTags.Count > 0)
            {
                userCandidateTags.AddRange(userEmTags);
            }



            if (userCandidateTags != null && userCandidateTags.Count > 0)
            {
                // Orders by Priority and breaks ties by TagName. For example, "Vip" with priority
                // 2 and "Mod" with priority 1 put Mod first. The result of
                // ChatTagEnsureProperAdmin is what gets returned.
                userCandidateTags = userCandidateTags.OrderBy(x => x.Priority).ThenBy(y => y.TagName).ToHashSet();
                return Style.ChatTagEnsureProperAdmin(userCandidateTags, targetUser, tags);
            }

            // Empty when the user has neither manual nor EM tags; in that case the Style
            // adjustment is skipped.
            return userCandidateTags;
        }

        public static ChatTag GetChatTag(string tagName)
        {
            tags = GetAllTags();
            // Matching ignores case; returns null when no tag has that name.
            return tags.FirstOrDefault(f => f.TagName.Equals(tagName, StringComparison.OrdinalIgnoreCase));
        }

        public static HashSet<ChatTag> GetAllTags()
        {
            // Returns a new set, so callers can filter it without touching the config list.
            return ChatTagsDirector.Config.PlayerTags.ToHashSet();
        }

        /// <summary>
        /// Does the supplied tag exist in our list already?
        /// </summary>
        public static bool TagExists(string tagName)
        {
            tags = GetAllTags();
            return tags.Any(f => f.TagName.Equals(tagName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns true if the supplied string matches one of the restricted tag names in our list.
        /// </summary>
        public static bool NameRestricted(string name) => name.EqualsAny(StringComparer.OrdinalIgnoreCase, restrictedTagNames);

        /// <summary>
        /// Get the EM associated tags for our given user.
        /// </summary>
        public static HashSet<ChatTag> GetUserEMTags(User targetUser)
        {
            var allTags = GetAllTags();
            var groups = EM.GetGroups();
            // A tag counts when its type is EMGroup and an EM group with the same name, ignoring
            // case, lists the user either by SteamID or by exact name.
            return allTags.Where(x => x.Type == TagType.EMGroup && groups.Any(g => g.GroupName.Equals(x.TagName, StringComparison.OrdinalIgnoreCase) && g.GroupUsers.Any(gu => gu.SteamID.Equals(targetUser.SteamId) || gu.Name == targetUser.Name))).ToHashSet();
        }

        /// <summary>
        /// Get the manual tags our given user is a member of.
        /// </summary>

        public static HashSet<ChatTag> GetUserManualTags(User targetUser)
        {
            // all manual tags user has...
            if (GetAllTags().Any(t => t.Type == TagType.Manual && t.Members.Contains(targetUser)))
            {
                var allTags = GetAllTags();
                if (allTags != null && allTags.Any() && !allTags.Any(x => x == null))
                {
                    // Because && binds tighter than ||, a member matches either by a non-empty,
                    // equal SteamId or by an exact Name match, whatever its SteamId is.
                    var userModifiableTags = allTags.Where(t => t.Type == TagType.Manual && t.Members.Any(m => !string.IsNullOrEmpty(m.SteamId) && m.SteamId.Equals(targetUser.SteamId) || m.Name.Equals(targetUser.Name)));
                    if (userModifiableTags != null && !userModifiableTags.Any(x => x == null))
                    {
                        return userModifiableTags.ToHashSet();
                    }
                }
            }

            // Returns an empty set when the user is in no manual tag or when the tag list contains
            // a null entry.
            return new();
        }

        /// <summary>
        /// Is our user member of the supplied ChatTag?
        /// </summary>
        public static bool IsMemberManualChatTag(User targetUser, ChatTag tag)
        {
            var manualTags = GetUserManualTags(targetUser);
            if (manualTags != null && manualTags.Any() && !manualTags.Any(x => x == null) && manualTags.Count > 0)
            {
                // Membership is decided by the set's ChatTag equality, not by comparing names.
                return manualTags.Contains(tag);
            }

            return false;
        }

        public static HashSet<string> GetTagNames()
        {
            tags = GetAllTags();
            // The resulting string set compares names with case, so "Admin" and "admin" both stay
            // if both tags exist.
            return tags.Select(x => x.TagName).ToHashSet();
        }
    }
}
