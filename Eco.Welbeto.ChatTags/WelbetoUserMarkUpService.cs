/*
 * Supplies user name markup to the game through IUserMarkUpService, using tag strings precomputed
 * in ChatTagsDirector. Each of the three interface methods looks up the user in a different
 * collection (UI, chat or objectives) with UserStrings.FindMemberString and returns that string
 * unlocalized. When the string is null or empty, the name and chat-tag forms fall back to the
 * user's UI link, and the objectives form falls back to the reputation link.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.ChatTags.Helpers;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;

namespace Eco.Welbeto.ChatTags
{
    internal class WelbetoUserMarkUpService : IUserMarkUpService
    {
        public LocString MarkUpName(User user)
        {
            return GetMarkedUpName(user);
        }

        public LocString MarkUpChatTag(User user)
        {
            return GetMarkUpChatTag(user);
        }

        public LocString MarkUpReputationAndName(User user)
        {
            return GetMarkUpReputationAndName(user);
        }

        private static LocString GetMarkedUpName(User user)
        {
            var result = UserStrings.FindMemberString(user, ChatTagsDirector.TagStringMembersUI);

            return string.IsNullOrEmpty(result) ? user.UILink() : Localizer.NotLocalized($"{result}");
        }

        private static LocString GetMarkUpChatTag(User user)
        {
            var result = UserStrings.FindMemberString(user, ChatTagsDirector.TagStringsMembers);

            return string.IsNullOrEmpty(result) ? user.UILink() : Localizer.NotLocalized($"{result}");
        }

        private static LocString GetMarkUpReputationAndName(User user)
        {
            var result = UserStrings.FindMemberString(user, ChatTagsDirector.TagStringMembersObjectives);

            return string.IsNullOrEmpty(result) ? Localizer.NotLocalized($"{user.RepUILink()}") : Localizer.NotLocalized($"{result}");
        }
    }
}
