/*
 * Connects the chat tag logic to game and EMGroup events, and keeps the markup service in place.
 * Group creation and deletion, and group membership changes, are forwarded to Logic. User joins,
 * admin list edits and reputation changes refresh the stored strings of the affected user.
 */
using Eco.EM.Framework;
using Eco.EM.Framework.Groups;
using Eco.Gameplay.Players;
using Eco.Gameplay.Economy.Reputation;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Shared.IoC;

namespace Eco.Welbeto.ChatTags
{
    class Relays
    {
        internal static void SubscribeToEmGroupEvents()
        {
            GroupsData.GroupCreated += Logic.AddSaveTag;
            GroupsData.GroupDeleted += Logic.RemoveSaveTag;
            Group.PlayerAdded += Logic.EMTagAssigned;
            Group.PlayerRemoved += Logic.EMTagUnassigned;
        }

        internal static void SubscribeToVanillaEvents()
        {
            // Each newly joined user gets their chat strings built straight away.
            UserManager.NewUserJoinedEvent.Add(user => { Updates.UpdateUserStrings(user); });
            UserManager.Config.UserPermission.Admins.UserIDAddedEvent.Add(AdminsModified);
            UserManager.Config.UserPermission.Admins.UserIDRemovedEvent.Add(AdminsModified);
            ReputationManager.UserReputationChangedEvent.Add(Updates.UpdateUserObjectivesString);
        }

        /// <summary>
        /// Keeps the "admin" tag in step with the user's admin flag, covering both the visible and
        /// the hidden member lists, and then refreshes that user's strings.
        /// </summary>
        static void AdminsModified(string userId)
        {
            var user = UserManager.FindUser(userId);
            // Admin IDs with no matching user are ignored, so no tag change or refresh happens for
            // them.
            if (user == null) return;
            var tag = Data.GetChatTag("admin");

            if (user.IsAdmin && (!tag.HasMember(user)))
                tag.AddMember(user);

            if (!user.IsAdmin && (tag.HasMember(user) || tag.HasHiddenMember(user)))
            {
                if (tag.HasMember(user)) tag.RemoveMember(user);
                if (tag.HasHiddenMember(user)) tag.RemoveHiddenMember(user);
            }
            Updates.UpdateUserStrings(user);
        }

        internal static void ReloadTags()
        {
            // Save tags are updated first, then tags are configured, and only then are user
            // strings redrawn, so the visual refresh uses the current tags.
            Logic.UpdateSaveTags();
            Tags.ConfigureTags();
            Updates.UpdateAllUserStringsVisualOnly();
        }

        internal static void CreateEnsureMarkupService()
        {
            // The service is replaced only when it is not already the Welbeto one, so repeated
            // calls do not create it again.
            if (ServiceHolder<IUserMarkUpService>.Obj is not WelbetoUserMarkUpService)
                ServiceHolder<IUserMarkUpService>.CreateAndReplace<WelbetoUserMarkUpService>();
        }
    }
}
