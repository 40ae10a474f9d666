/*
 * Builds and stores, for each member, the marked-up string of tag links shown with a player's name
 * in chat, tooltips, objectives and UI. UpdateUserString drops the user's old entry. ProcessTags
 * then walks every configured tag and appends a link for each tag the user belongs to that is
 * shown for that string type. A finisher chosen by string type is appended last. Each dictionary
 * maps a Member to its string and is looked up by User through TryGetKey and TryGetValue; entries
 * grow with +=, so removing the old entry first is what stops tags piling up across rebuilds.
 */
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Player = Eco.Welbeto.Helpers.Player;
using System.Text;
using static Eco.Welbeto.ChatTags.Config;

namespace Eco.Welbeto.ChatTags.Helpers
{
    internal class UserStrings
    {
        #region Internal Methods
        /// <summary>
        /// True only when the lookup finds a key, the stored Member is non-null and the user is
        /// non-null.
        /// </summary>
        internal static bool ContainsMemberInUserStrings(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            if (dictionary.TryGetKey(user, out Member storedMember) && storedMember != null && user != null)
                return true;
            return false;
        }
        /// <summary>
        /// Returns the stored Member key itself, which is needed to index or remove the entry
        /// because the dictionary is keyed by Member. Returns null when the user is null or has no
        /// entry.
        /// </summary>
        internal static Member GetMemberInUserStrings(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            if (user != null && dictionary.TryGetKey(user, out Member storedMember))
                return storedMember;
            return null;
        }
        /// <summary>
        /// Returns an empty string, not null, when the user is null or has no entry.
        /// </summary>
        internal static string FindMemberString(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            if (user != null && dictionary.TryGetValue(user, out string value))
                return value;
            return string.Empty;
        }
        /// <summary>
        /// With markedUpNameFinisher false, only the concatenated tag links remain, and a tooltip
        /// string keeps its trailing separator.
        /// </summary>
        internal static void UpdateUserString(User user, ThreadSafeDictionary<Member, string> dictionary, TagStringType stringType, bool markedUpNameFinisher)
        {
            //Remove previous Member info
            if (ContainsMemberInUserStrings(user, dictionary))
                dictionary.TryRemove(GetMemberInUserStrings(user, dictionary));

            //Store user's tags in a string
            ProcessTags(user, dictionary, stringType);

            //Add MarkedUpNameFinisher
            if (markedUpNameFinisher)
            {
                //Chat and UI related
                if ((stringType == TagStringType.ChatString) || (stringType == TagStringType.UI))
                    AddMarkedUpNameFinisher(user, dictionary);

                // Objectives get the reputation link rather than the user link.
                if (stringType == TagStringType.Objectives)
                    AddMarkUpObjectivesFinisher(user, dictionary);

                //User Tooltip Related
                if (stringType == TagStringType.Tooltip)
                    AddMarkedUpTipFinisher(user, dictionary);
            }
        }

        #endregion

        #region Private Methods

        //Main checks
        private static void ConditionChatStrings(Member member, ThreadSafeDictionary<Member, string> dictionary, ChatTag tag)
        {
            // A tag hidden in chat, or hidden for this particular member, adds nothing. When
            // TextInChat is empty, the default link is used instead of the chat-specific one.
            if (!tag.ShowInChat || tag.HideForMembers.Contains(member))
                return;
            //Create the chattag
            LocString value = string.IsNullOrEmpty(tag.TextInChat) ? tag.UILink() : tag.UILink(TagStringType.ChatString);

            //If there is no member, add member
            if (!dictionary.ContainsKey(member))
                dictionary[member] = value;
            else //If there is a member, add the tags to a string
                dictionary[member] += value;
        }
        /// <summary>
        /// Every tooltip link is followed by a separator. AddMarkedUpTipFinisher later trims the
        /// last one using the same rules, so the two methods must change together.
        /// </summary>
        private static void ConditionTooltipStrings(Member member, ThreadSafeDictionary<Member, string> dictionary, ChatTag tag)
        {

            // Separator rules: a config value of "n", in any case, keeps "<br>"; an empty value
            // gives ", "; anything else, such as " • ", is used as written.
            string tooltipTagSeparator = "<br>";
            if (!tag.ShowInUserTooltip || tag.HideForMembers.Contains(member))
                return;

            //Build the seperator if not general
            if (!ChatTagsDirector.Config.TooltipTagSeparator.Equals("n", StringComparison.OrdinalIgnoreCase))
                tooltipTagSeparator = ChatTagsDirector.Config.TooltipTagSeparator;

            if (ChatTagsDirector.Config.TooltipTagSeparator.Equals(string.Empty))
                tooltipTagSeparator = ", ";


            //If there is no member, add member
            if (!dictionary.ContainsKey(member))
                dictionary[member] = tag.UILink(TagStringType.Tooltip) + tooltipTagSeparator;
            else //If there is a member, add the tags to a string
                dictionary[member] += tag.UILink(TagStringType.Tooltip) + tooltipTagSeparator;
        }

        /// <summary>
        /// Unlike tooltip strings, objectives and UI strings carry no separator; their links are
        /// concatenated directly.
        /// </summary>
        private static void ConditionObjectivesStrings(Member member, ThreadSafeDictionary<Member, string> dictionary, ChatTag tag)
        {
            if (!tag.ShowInObjectives || tag.HideForMembers.Contains(member))
                return;
            //If there is no member, add member
            if (!dictionary.ContainsKey(member))
                dictionary[member] = tag.UILink(TagStringType.Objectives);
            else //If there is a member, add the tags to a string
                dictionary[member] += tag.UILink(TagStringType.Objectives);
        }

        private static void ConditionUIStrings(Member member, ThreadSafeDictionary<Member, string> dictionary, ChatTag tag)
        {
            if (!tag.ShowInUI || tag.HideForMembers.Contains(member))
                return;
            //If there is no member, add member
            if (!dictionary.ContainsKey(member))
                dictionary[member] = tag.UILink(TagStringType.UI);
            else //If there is a member, add the tags to a string
                dictionary[member] += tag.UILink(TagStringType.UI);
        }

        //Process Tags
        private static void ProcessTags(User user, ThreadSafeDictionary<Member, string> dictionary, TagStringType stringType)
        {
            //Loop through all tags
            foreach (ChatTag tag in ChatTagsDirector.Config.PlayerTags.OrderBy(o => o.Priority).ThenBy(o => o.TagName).ToHashSet())
            {
                // Tags are sorted by Priority, then TagName, before being collected into a set. A
                // globally disabled admin tag has all four Show flags switched off on the shared
                // config object itself, so the change lasts beyond this call and the Condition
                // methods below skip the tag.
                if (Tags.IsAdminTagGloballyDisabled(tag)) //Check if admin tag
                {
                    tag.ShowInChat = false;
                    tag.ShowInUI = false;
                    tag.ShowInUserTooltip = false;
                    tag.ShowInObjectives = false;
                }
                if (tag.Members.Any())
                    foreach (Member member in tag.Members)
                    {
                        // Each tag member that HasUserAsMember matches to the user gets the link
                        // appended under that tag's Member instance as the key, not under a Member
                        // built from the user.
                        if (Player.HasUserAsMember(user, member))
                            switch (stringType)
                            {
                                case TagStringType.ChatString:
                                    ConditionChatStrings(member, dictionary, tag);
                                    break;
                                case TagStringType.Tooltip:
                                    ConditionTooltipStrings(member, dictionary, tag);
                                    break;
                                case TagStringType.Objectives:
                                    ConditionObjectivesStrings(member, dictionary, tag);
                                    break;
                                case TagStringType.UI:
                                    ConditionUIStrings(member, dictionary, tag);
                                    break;
                            }
                    }
            }
        }
        //Add Finishers
        private static void AddMarkedUpNameFinisher(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            // The space setting is chosen by reference: the UI dictionary uses
            // SpaceBetweenTagAndNameUI, and any other dictionary, such as the chat one, uses
            // SpaceBetweenTagAndNameChat. A user with no visible tags has no entry yet, so a new
            // Member built from the user's name and ids is stored, holding only the optional space
            // and the user link.
            StringBuilder sb = new();

            //Add space if enabled
            if (dictionary == ChatTagsDirector.TagStringMembersUI ? ChatTagsDirector.Config.SpaceBetweenTagAndNameUI : ChatTagsDirector.Config.SpaceBetweenTagAndNameChat)
                sb.Append(' ');

            //Add user name
            sb.Append($"{user.UILink()}");

            //Add to dictionary
            if (ContainsMemberInUserStrings(user, dictionary))
            {
                //Get the last member with tags in the dictionary
                Member fetchMember = GetMemberInUserStrings(user, dictionary);
                //Finish MarkedUpText with user info
                dictionary[fetchMember] += sb.ToString();
            }
            else
            {
                //Create new
                Member newMember = new()
                {
                    Name = user.Name,
                    SlgId = user.SlgId,
                    SteamId = user.SteamId
                };
                //Add to dictionary with username
                dictionary[newMember] = sb.ToString();
            }

        }
        private static void AddMarkUpObjectivesFinisher(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            // The reputation link is added only when tags produced an entry. Unlike the chat and
            // UI finishers, this leaves a user without tags with no entry at all. Spacing follows
            // the UI setting.
            if (ContainsMemberInUserStrings(user, dictionary))
            {
                Member fetchMember = GetMemberInUserStrings(user, dictionary);
                var repUiLink = new StringBuilder();

                //Add space if enabled
                if (ChatTagsDirector.Config.SpaceBetweenTagAndNameUI)
                    repUiLink.Append(' ');

                repUiLink.Append(user.RepUILink());
                dictionary[fetchMember] += repUiLink.ToString();
            }
        }
        private static void AddMarkedUpTipFinisher(User user, ThreadSafeDictionary<Member, string> dictionary)
        {
            //Remove trailing spacing
            if (ContainsMemberInUserStrings(user, dictionary))
            {
                Member fetchMember = GetMemberInUserStrings(user, dictionary);
                string tooltip = dictionary[fetchMember];
                //Remove only last sub-tag seperator, the one ConditionTooltipStrings builds
                string separator = ChatTagsDirector.Config.TooltipTagSeparator.Equals("n", StringComparison.OrdinalIgnoreCase) ? "<br>" : ChatTagsDirector.Config.TooltipTagSeparator;
                if (separator.Equals(string.Empty))
                    separator = ", ";
                // Example: with separator "<br>" and tooltip "A<br>B<br>", the last four
                // characters are cut, giving "A<br>B". A string that does not end in the separator
                // is left as it is.
                if (tooltip.EndsWith(separator))
                    dictionary[fetchMember] = tooltip[..^separator.Length]; //Remove sub-tag seperator: <br>, • or ,
            }
        }

        #endregion
    }
}
