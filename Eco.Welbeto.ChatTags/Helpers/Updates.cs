/*
 * Keeps the cached tag strings, the game's displayed names and its tooltips in step with chat tag
 * data. The per-user entry point rebuilds four tag strings (chat, tooltip, objectives and UI)
 * through UserStrings.UpdateUserString, which writes into dictionaries held on ChatTagsDirector.
 * It then raises property-changed notifications and marks tooltip parts dirty so clients redraw
 * them. Membership changes save the config under ChatTagsDirector.configSaveLocker before
 * rebuilding the user's strings. Tag-wide changes reformat the tag's own strings, rebuild every
 * member, and then reload ChatTagsDirector.MembersWithTags from Data.
 */
using Eco.Core.Controller;
using Eco.Core.Systems;
using Eco.Gameplay.Civics;
using Eco.Gameplay.Civics.Elections;
using Eco.Gameplay.Civics.Laws;
using Eco.Gameplay.Civics.Titles;
using Eco.Gameplay.Economy.Reputation;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Welbeto;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Utils;
using SubscriptionsHolder = Eco.Shared.IoC.ServiceHolder<Eco.Gameplay.Systems.NewTooltip.ITooltipSubscriptions>;
using static Eco.Welbeto.ChatTags.Config;

namespace Eco.Welbeto.ChatTags.Helpers
{
    internal class Updates
    {
        /// <summary>
        /// The cached strings are rebuilt first so that the change notifications and dirty tooltips
        /// that follow read the new values. A null user does nothing. Any exception is reported to
        /// the console with only its message, and whichever strings were already rebuilt stay in
        /// place.
        /// </summary>
        internal static void UpdateUserStrings(User user)
        {
            if (user != null)
                try
                {
                    UpdateUserString(user); //Update UserString
                    UpdateUserTooltipString(user); //Update User Tooltip String
                    UpdateUserObjectivesString(user); //Update UserObjectives String
                    UpdateUserUIStrings(user); //Update UserUIString

                    UpdateUserStringsVisualOnly(user);
                    UpdateOwnerTooltip(user);
                    UpdateSkillRelatedTooltips(user);
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsole("There was an error updating user strings.".LocalizeStr(), ex.Message);
                }
        }

        /// <summary>
        /// Replaces the shared list with a fresh read from Data rather than editing it in place;
        /// UpdateAllUserStrings relies on this running before it iterates the list.
        /// </summary>
        internal static void UpdateGlobalUsersWithTags() => ChatTagsDirector.MembersWithTags = Data.GetAllMembersWithTags();
        /// <summary>
        /// Resolves the member to a live user by name only, so a member whose name matches no
        /// current user is skipped silently.
        /// </summary>
        internal static void UpdateUserStrings(Member member)
        {
            User user = UserManager.FindUserByName(member.Name);
            if (user != null)
                UpdateUserStrings(user);
        }
        /// <summary>
        /// Returns without changes if either the player name or the tag name cannot be resolved.
        /// Adding an existing member or removing a non-member changes nothing, yet the config is
        /// still saved and the user's strings are still rebuilt.
        /// </summary>
        internal static void UpdateTagMembership(string chatTag, string playerName, TagUpdateType updateType)
        {
            User user = UserManager.FindUserByName(playerName);
            ChatTag tag = Data.GetChatTag(chatTag);
            if (user == null || tag == null)
                return;

            if (updateType == TagUpdateType.Add && !tag.HasMember(user))
                tag.AddMember(user);

            if (updateType == TagUpdateType.Remove && tag.HasMember(user))
                tag.RemoveMember(user);

            // Config writes are serialised with any other code that saves under the same locker.
            lock (ChatTagsDirector.configSaveLocker)
                ConfigFiles.SaveConfig();

            UpdateUserStrings(user);
        }
        internal static void UpdateAllUserStringsVisualOnly()
        {
            foreach (User user in UserManager.Users)
                UpdateUserStringsVisualOnly(user);
        }

        /// <summary>
        /// Raises change notifications for the three marked-up name properties so views re-read
        /// them, without rebuilding the cached tag strings themselves.
        /// </summary>
        internal static void UpdateUserStringsVisualOnly(User user)
        {
            user.Changed("MarkedUpName");
            user.Changed("MarkedUpChatTag");
            user.Changed("MarkedUpReputationAndName");
            UpdateReputationTitleTooltip(user);
            UpdateSkillRelatedTooltips(user);
        }

        /// <summary>
        /// Each of these four wrappers pairs one ChatTagsDirector dictionary with its string type
        /// and always requests the finisher, so the stored value ends with the user link or
        /// reputation link, or has its trailing separator trimmed.
        /// </summary>
        private static void UpdateUserString(User user) => UserStrings.UpdateUserString(user, ChatTagsDirector.TagStringsMembers, TagStringType.ChatString, true);

        private static void UpdateUserTooltipString(User user) => UserStrings.UpdateUserString(user, ChatTagsDirector.TagTooltipMembers, TagStringType.Tooltip, true);

        internal static void UpdateUserObjectivesString(User user) => UserStrings.UpdateUserString(user, ChatTagsDirector.TagStringMembersObjectives, TagStringType.Objectives, true);

        private static void UpdateUserUIStrings(User user) => UserStrings.UpdateUserString(user, ChatTagsDirector.TagStringMembersUI, TagStringType.UI, true);

        /// <summary>
        /// The tag's five formatted strings are regenerated first so that the per-member rebuilds
        /// below run after they are current. The global member list is refreshed last.
        /// </summary>
        internal static void UpdateTagConfig(ChatTag tag)
        {
            tag.TagString = Style.FormatTagString(tag);
            tag.ChatString = Style.FormatTagString(tag, formatForChat: true);
            tag.TooltipString = Style.FormatTooltipString(tag);
            tag.UIString = Style.FormatTagString(tag, formatForUI: true);
            tag.ObjectivesString = Style.FormatTagString(tag, formatForObjectives: true);
            if (tag.Members.Any())
                foreach (Member member in tag.Members)
                    UpdateUserStrings(member);

            UpdateChatTagDescriptions(tag);
            UpdateGlobalUsersWithTags();
        }

        /// <summary>
        /// Makes every election process, election, title, law, civic article and district map
        /// re-announce its Description and drop the cached tooltip parts listed, so text shown
        /// there is regenerated. Null collections and null entries are skipped.
        /// </summary>
        internal static void UpdateCivicsDescriptions()
        {
            var electionTypes = CivicsData.Obj.ElectionProcesses;
            if (electionTypes != null)
                electionTypes.ForEach(f => f.Changed("Description"));

            if (CivicsData.Obj.Election != null)
                foreach (Election election in CivicsData.Obj.Election)
                    if (election != null)
                    {
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("SimpleEntryTooltip", null, election);
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("MainInformationTooltip", null, election);
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("TooltipProposable", null, election);
                        election.Changed("Description");
                    }

            if (Registrars.All<Title>() != null && Registrars.All<Title>().Any())
                foreach (Title title in Registrars.All<Title>())
                    if (title != null)
                    {
                        title.Changed("Description");
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("SimpleEntryTooltip", null, title);
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("TitleOccupantsTooltip", null, title);
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("Description", null, title);
                    }

            if (CivicsData.Obj.Laws != null)
                foreach (Law law in CivicsData.Obj.Laws)
                    if (law != null)
                    {
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("SimpleEntryTooltip", null, law);
                        law.Changed("Description");
                    }

            if (CivicsData.Obj.CivicArticles != null)
                foreach (CivicArticle article in CivicsData.Obj.CivicArticles)
                    if (article != null)
                    {
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("ArticleDescription", null, article);
                        article.Changed("Description");
                    }

            if (CivicsData.Obj.DistrictMaps != null)
                foreach (var districtMap in CivicsData.Obj.DistrictMaps)
                    if (districtMap != null)
                    {
                        districtMap.Changed("Description");
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("SimpleEntryTooltip", null, districtMap);
                        SubscriptionsHolder.Obj.MarkTooltipPartDirty("TooltipProposable", null, districtMap);
                    }
        }

        /// <summary>
        /// Refreshes the global list first, then rebuilds each tagged member and marks each
        /// configured tag's description dirty. If no member has tags, neither loop runs, so tag
        /// descriptions are not refreshed either.
        /// </summary>
        internal static void UpdateAllUserStrings()
        {
            UpdateGlobalUsersWithTags();
            if (ChatTagsDirector.MembersWithTags != null && ChatTagsDirector.MembersWithTags.Any())
            {
                foreach (Member member in ChatTagsDirector.MembersWithTags)
                    if (member != null)
                        UpdateUserStrings(member);
                if (ChatTagsDirector.Config?.PlayerTags != null && ChatTagsDirector.Config.PlayerTags.Any())
                    foreach (ChatTag tag in ChatTagsDirector.Config.PlayerTags)
                        if (tag != null)
                            UpdateChatTagDescriptions(tag);
            }
        }

        #region Private Methods
        /// <summary>
        /// Marks the other-player and discovered tooltip parts of every discovered skill dirty by
        /// skill type rather than per object, so the whole discovered skill list is touched on each
        /// call.
        /// </summary>
        private static void UpdateSkillRelatedTooltips(User user)
        {
            foreach (Skill skill in Skill.AllSkills)
                if (skill != null && skill.IsDiscovered())
                {
                    SubscriptionsHolder.Obj.MarkTooltipPartDirty("OtherPlayerSkillsTooltip", skill.GetType(), null, null, true);
                    SubscriptionsHolder.Obj.MarkTooltipPartDirty("DiscoveredTooltip", skill.GetType(), null, null, true);
                }
        }

        /// <summary>
        /// Only a user who has a reputation record gets its reputation title tooltip invalidated.
        /// </summary>
        private static void UpdateReputationTitleTooltip(User user)
        {
            if (ReputationManager.Obj.GetReputation(user) != null)
                SubscriptionsHolder.Obj.MarkTooltipPartDirty("ReputationTooltipTitle", null, ReputationManager.Obj.GetReputation(user));
        }

        private static void UpdateChatTagDescriptions(ChatTag tag) => SubscriptionsHolder.Obj.MarkTooltipPartDirty("ChatTagDescription", null, tag);

        /// <summary>
        /// Invalidates the owner tooltip on each world object the user owns so it can show the new
        /// marked-up name; a user who owns nothing returns early.
        /// </summary>
        private static void UpdateOwnerTooltip(User user)
        {
            HashSet<WorldObject> ownedObjects = WorldObjectManager.GetOwnedBy(user).ToHashSet();

            if (ownedObjects == null || !ownedObjects.Any())
                return;

            foreach (var ownedObject in ownedObjects)
                if (ownedObject != null)
                    SubscriptionsHolder.Obj.MarkTooltipPartDirty("OwnerTooltip", null, ownedObject, null, true);
        }
        #endregion
    }
}
