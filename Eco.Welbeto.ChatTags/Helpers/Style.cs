/*
 * Builds rich-text markup for chat tags and readable lists of the users on a tag. FormatTagString
 * checks a tag's bracket characters and its three colors, and writes defaults back onto the tag
 * when a value is invalid. It then passes the resolved values to AddTagFormatters, which nests
 * bracket, italic, underline and color markup around the text chosen for the UI, chat or
 * objectives. FormatTooltipString builds a separate sized tooltip string. The member-listing
 * methods turn stored members into user links, join them with commas and hand line breaking to the
 * shared formatter, while the hide helpers filter tags by a target user's SteamId or name.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Utils;
using System.Text;

namespace Eco.Welbeto.ChatTags.Helpers
{
    /// <summary>
    /// Has no instance state: every member is static, plus one nested enum that picks a console
    /// message.
    /// </summary>
    class Style
    {




        /// <summary>
        /// Generates the chat tag string for a UI  Menu, Chat , or Objectives. Properly colors style and formats it for final output.
        /// Text returned in either UI Menu, Chat, or Objectives based the bool passed as parameter is set to
        /// to true, by default it will format the plain tag string with the passed in ChatTag object.
        /// </summary>
        /// <param name="tag">The ChatTag object to format.</param>
        /// <param name="formatForUI">Formats text for user interface (bottom half)</param>
        /// <param name="formatForChat">Formats text for chat.</param>
        /// <param name="formatForObjectives">Formats text for objectives.</param>
        /// <returns>The string to be displayed for Title or Tooltip</returns>
        internal static string FormatTagString(ChatTag tag, bool formatForUI = false, bool formatForChat = false, bool formatForObjectives = false)
        {
            // A null result from ReturnHtmlColor is treated further down as an unaccepted color,
            // and a default replaces it.
            string tagColor = Colors.ReturnHtmlColor(tag.Color);
            string bracketColor = Colors.ReturnHtmlColor(tag.BracketColor);
            string underlineColor = Colors.ReturnHtmlColor(tag.UnderlineColor);
            char bracketOpen = '[';
            char bracketClose = ']';

            // Brackets must hold one or two characters. "<>" gives '<' and '>', and a single "|"
            // is used on both sides, so the tag renders as "|Name|". A null, empty or longer value
            // falls back to '[' and ']' and also rewrites tag.Brackets to "[]".
            if (tag.Brackets != null && tag.Brackets.Length > 0 && tag.Brackets.Length <= 2)
            {
                bracketOpen = tag.Brackets[0];
                bracketClose = tag.Brackets.Length > 1 ? tag.Brackets[1] : tag.Brackets[0];
            }
            else
            {
                // The message is built before tag.Brackets is overwritten, so it reports the
                // rejected value and not the default.
                string message = "Brackets string {0} for tag {1} is incorrect. Using the default.".LocalizeFormat(new[] { tag.Brackets, tag.TagName });
                tag.Brackets = "[]";
                Errors.ErrorConsole(message);
            }
            if (bracketColor == null)
            {
                Errors.ErrorConsole(
                    "{0} is not an accepted color value for tag brackets, switching brackets of tag {1} back to the default color."
                    .LocalizeFormat(new[] { tag.BracketColor, tag.TagName }));
                // The default is set both locally and on the tag, so the in-memory config carries
                // the corrected value; nothing in this method saves it.
                bracketColor = "#FDE698";
                tag.BracketColor = "#FDE698";
            }
            if (tagColor == null)
            {
                Errors.ErrorConsole(
                    "{0} is not an accepted color value, switching tag {1} back to the default color (yellow)"
                    .LocalizeFormat(new[] { tag.Color, tag.TagName }));
                // As with the bracket color, the original tag.Color is logged before the field is
                // replaced.
                tagColor = "#FFFF00";
                tag.Color = "#FFFF00";
            }
            if (underlineColor == null)
            {
                Errors.ErrorConsole(
                    "{0} is not an accepted color for underline, switching underline color of tag {1} back to the default color (yellow)"
                    .LocalizeFormat(new[] { tag.UnderlineColor, tag.TagName }));
                underlineColor = "#FDE698";
                tag.UnderlineColor = "#FDE698";
            }
            // Only the first true flag counts, in the order UI, chat, objectives. With all three
            // false the tag renders with its plain TagName.
            if (formatForUI)
            {
                return AddTagFormatters(bracketColor, bracketOpen, tagColor, bracketClose, underlineColor, tag, 
                    formatForUI: true);
            }
            else if (formatForChat)
            {
                return AddTagFormatters(bracketColor, bracketOpen, tagColor, bracketClose, underlineColor, tag,
                    formatForChat: true);
            }
            else if (formatForObjectives)
            {
                return AddTagFormatters(bracketColor, bracketOpen, tagColor, bracketClose, underlineColor, tag,
                    formatForObjectives: true);
            }
            else
            {
                return AddTagFormatters(bracketColor, bracketOpen, tagColor, bracketClose, underlineColor, tag);
            }
        }
        /// <summary>
        /// Returns an empty string when ShowInUserTooltip is off. Otherwise it wraps TooltipText,
        /// or TagName when that is blank, in size and color markup, with bold added when the config
        /// asks for thicker tooltip fonts. Colors go through ReturnValidColor here rather than the
        /// null check with defaults used by FormatTagString.
        /// </summary>
        internal static string FormatTooltipString(ChatTag tag)
        {
            if (tag.ShowInUserTooltip)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<size=" + tag.SizeInUserTooltip + ">"); // Set the tooltip size
                sb.Append("<color=" + Colors.ReturnValidColor(tag.Color) + ">"); // Color

                // Thickens the font in tooltips but smaller size.
                if (ChatTagsDirector.Config.ThickenFontInTooltips)
                {
                    sb.Append("<b>"); // Thicken the font
                }

                if (string.IsNullOrWhiteSpace(tag.TooltipText))
                {
                    sb.Append(tag.TagName); // Name
                }
                else
                {
                    sb.Append(tag.TooltipText); // Name
                }

                if (ChatTagsDirector.Config.ThickenFontInTooltips)
                {
                    sb.Append("</b>"); // Unthicken the font
                }

                // Size and color are closed before underline and italic are added, so those two
                // wrap the whole sized text from the outside.
                sb.Append("</color>" + "</size>"); // Close Tags

                // Underline
                if (tag.Underline)
                {
                    // Inserting at index 0 puts the underline around everything built so far.
                    // Italic is inserted after it and becomes the outermost layer, giving
                    // "<i><color=U><u><size=S><color=C>Name</color></size></u></color></i>".
                    sb.Insert(0, "<color=" + Colors.ReturnValidColor(tag.UnderlineColor) + ">" + "<u>");
                    sb.Append("</u>"); //Close Tags
                    sb.Append("</color>");
                }

                // Italic
                if (tag.Italic)
                {
                    sb.Insert(0, "<i>");
                    sb.Append("</i>");
                }
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a hide entry matches when it has a non-empty
        /// SteamId equal to the user's, or when its Name equals the user's name. A name match is
        /// enough even if the entry's SteamId differs.
        /// </summary>
        public static bool ContainsTagsToHide(HashSet<ChatTag> userTags, User targetUser)
        {
            return userTags.Any(t => t.HideForMembers.Any(m => !string.IsNullOrEmpty(m.SteamId) && m.SteamId.Equals(targetUser.SteamId) || m.Name.Equals(targetUser?.Name)));
        }
        /// <summary>
        /// Uses the same matching rule as ContainsTagsToHide. It changes the set passed in and
        /// returns that same instance on both paths, so callers holding the original set see the
        /// removals.
        /// </summary>
        public static HashSet<ChatTag> RemoveTagsToHide(HashSet<ChatTag> userTags, User targetUser)
        {
            var hiddenTags = userTags
                    .Where(t => t.HideForMembers.Any(m => !string.IsNullOrEmpty(m.SteamId) && m.SteamId.Equals(targetUser.SteamId) || m.Name.Equals(targetUser?.Name)))
                    .ToHashSet();

            if (hiddenTags != null && hiddenTags.Count > 0)
            {
                userTags.ExceptWith(hiddenTags); // Removes all matching objects based on SteamId or Name.
                return userTags;
            }
            else
            {
                return userTags;
            }
        }
        /// <summary>
        /// Output order is: open bracket, optional italic, optional underline color with &lt;u&gt;,
        /// the colored text, then the closers in reverse and the close bracket. For tag "Mod" with
        /// '[' ']' and no styling the result is
        /// "&lt;color=B&gt;[&lt;/color&gt;&lt;color=T&gt;Mod&lt;/color&gt;&lt;color=B&gt;]&lt;/color&gt;".
        /// The colors passed in are used as they are, without checks.
        /// </summary>
        public static string AddTagFormatters(string bracketColor, char bracketOpen, string tagColor, char bracketClose,
            string underlineColor, ChatTag tag, bool formatForUI = false,
            bool formatForChat = false, bool formatForObjectives = false)
        {
            StringBuilder sb = new StringBuilder();
            // TagName is the fallback. An override replaces it only when its flag is set and the
            // override text is not blank.
            string text = tag.TagName;
            //Bracket Open
            sb.Append($"<color={bracketColor}>{bracketOpen}</color>");

            // Italic
            if (tag.Italic)
            {
                sb.Append($"<i>");
            }
            // Underline
            if (tag.Underline)
            {
                sb.Append("<color=" + underlineColor + ">");
                sb.Append("<u>");
            }
            if (formatForUI && !string.IsNullOrWhiteSpace(tag.TextInUI))
            {
                text = tag.TextInUI;
            }
            if (formatForChat && !string.IsNullOrWhiteSpace(tag.TextInChat))
            {
                text = tag.TextInChat;
            }
            // If several flags were set, the later checks overwrite text, so objectives text wins
            // over chat and chat over UI.
            if (formatForObjectives && !string.IsNullOrWhiteSpace(tag.TextInObjectives))
            {
                text = tag.TextInObjectives;
            }
            sb.Append("<color=" + tagColor + ">" + text + "</color>");

            // Underline
            if (tag.Underline)
            {
                sb.Append("</u>");
                sb.Append("</color>");
            }
            // Italic
            if (tag.Italic)
            {
                sb.Append($"</i>");
            }

            //Bracket Close
            sb.Append($"<color={bracketColor}>{bracketClose}</color>");

            return sb.ToString();
        }
        /// <summary>
        /// Names are joined with ", " in the set's enumeration order. The comma is given to
        /// FormatNewLineEveryNSpaces as its separator, together with the per-line limit.
        /// </summary>
        public static string FormatMembersMaxPerLine(HashSet<string> namesSet, int maxPerLine)
        {
            string joinedNames = string.Join(", ", namesSet);
            return Eco.Welbeto.Helpers.Format.FormatNewLineEveryNSpaces(maxPerLine, ',', joinedNames);
        }

        /// <summary>
        /// message1 means no member could be listed. message2 covers a null tag, a type other than
        /// Manual or EMGroup, a missing EM group or group user list, and any exception raised while
        /// resolving users.
        /// </summary>
        public static string FormatTypeTagMembers(ChatTag tag, Config.TagType type, int maxPerLine)
        {
            string message1 = "This tag has not been assigned to anyone.".LocalizeStr();
            string message2 = "Unable to determine.".LocalizeStr();
            HashSet<string> membersSet = new HashSet<string>();
            if (tag != null)
            {
                try
                {
                    if (type == Config.TagType.Manual)
                    {
                        if (tag.Members != null && tag.Members.Count > 0)
                        {
                            // Members are sorted by name, and those UserManager.FindUser cannot
                            // find by name are dropped. Each remaining member becomes a UI link
                            // string; the HashSet also collapses duplicate links.
                            membersSet = tag.Members
                                  .OrderBy(m => m.Name)
                                  .ToList()
                                  .Where(x => UserManager.FindUser(x.Name) != null)
                                  .Select(m => UserManager.FindUser(m.Name).UILink().ToString())
                                  .ToHashSet();
                            if (membersSet != null)
                            {
                                return membersSet.Count > 0 ? FormatMembersMaxPerLine(membersSet, maxPerLine) : message1;
                            }
                            else
                            {
                                return message2;
                            }
                        }
                        else
                        {
                            return message1;
                        }
                    }
                    else if (type == Config.TagType.EMGroup)
                    {
                        // The EM group is looked up by the tag's own name. If it is missing or has
                        // no user list, control falls through to message2.
                        var group = EM.GetGroup(tag.TagName);

                        if (group != null && group.GroupUsers != null)
                        {
                            // Admin is a special case, we'll just tally up the admins.
                            if (tag.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))
                            {
                                // For a tag named "admin" in any casing, the group's contents are
                                // ignored and every user with IsAdminOrDev is listed instead. The
                                // group must still exist to reach this branch.
                                var admins = UserManager.Users.Where(u => u.IsAdminOrDev);
                                var adminsList = admins?.Select(x => UserManager.FindUser(x.Name).UILink().ToString())
                                                        .ToHashSet();
                                if (adminsList != null && adminsList.Count > 0)
                                {
                                    return FormatMembersMaxPerLine(adminsList, maxPerLine);
                                }
                                else
                                {
                                    return message1;
                                }
                            }
                            else if (group.GroupUsers.Count > 0)
                            {
                                // Other groups resolve each group user by SteamID and SlgID. Any
                                // exception thrown during this resolution is caught below and
                                // yields message2.
                                membersSet = group.GroupUsers
                                                 .Select(m => UserManager.FindUserById(m.SteamID, m.SlgID).UILink().ToString())
                                                 .ToHashSet();
                                if (membersSet != null && membersSet.Count > 0)
                                {
                                    return FormatMembersMaxPerLine(membersSet, maxPerLine);
                                }
                                else
                                {
                                    return message1;
                                }
                            }
                            else
                            {
                                return message1;
                            }
                        }
                    }
                    return message2;
                }
                catch (Exception)
                {
                    return message2;
                }
            }
            else
            {
                return message2;
            }
        }
        /// <summary>
        /// Lists the users the tag is hidden for, using the same sort, filter and link steps as the
        /// manual branch above. A null tag throws inside the try and so returns message2.
        /// </summary>
        public static string FormatTypeTagHiddenMembers(ChatTag tag, int maxPerLine)
        {
            string message1 = "This tag has not been hidden on anyone.".LocalizeStr();
            string message2 = "Unable to determine.".LocalizeStr();
            HashSet<string> membersSet = new HashSet<string>();
            try
            {
                if (tag.HideForMembers != null && tag.HideForMembers.Count > 0)
                {
                    membersSet = tag.HideForMembers
                          .OrderBy(m => m.Name)
                          .ToList()
                          .Where(x => UserManager.FindUser(x.Name) != null)
                          .Select(m => UserManager.FindUser(m.Name).UILink().ToString())
                          .ToHashSet();
                    if (membersSet != null)
                    {
                        return membersSet.Count > 0 ? FormatMembersMaxPerLine(membersSet, maxPerLine) : message1;
                    }
                    else
                    {
                        return message2;
                    }
                }
                else
                {
                    return message1;
                }
            }
            catch (Exception)
            {
                return message2;
            }
        }
        /// <summary>
        /// Visible members are Members minus HideForMembers. The two early exits return before any
        /// user lookup: no members gives message1, and no hidden entries gives message2.
        /// </summary>
        public static string FormatTypeTagVisibleMembers(ChatTag tag, int maxPerLine)
        {
            string message1 = "This tag has no members".LocalizeStr();
            string message2 = "This tag is visible on all members.".LocalizeStr();
            string message3 = "Unable to determine.".LocalizeStr();
            if (!tag.Members.Any())
            {
                return message1;
            }
            else if (!tag.HideForMembers.Any())
            {
                return message2;
            }
            try
            {
                HashSet<string> membersSet = new HashSet<string>();
                string message4 = "This tag is not visible on anyone.".LocalizeStr();
                // Except compares members by the member type's equality. With members {A, B, C}
                // and hidden {B}, the result is links for A and C; if none of them resolve to a
                // user, message4 is returned.
                membersSet = tag.Members.ToList().Except(tag.HideForMembers)
                                        .OrderBy(m => m.Name)
                                        .ToList()
                                        .Where(x => UserManager.FindUser(x.Name) != null)
                                        .Select(m => UserManager.FindUser(m.Name).UILink().ToString())
                                        .ToHashSet();
                if (membersSet != null)
                {
                    return membersSet.Count > 0 ? FormatMembersMaxPerLine(membersSet, maxPerLine) : message4;
                }
                else
                {
                    return message3;
                }
            }
            catch (Exception)
            {
                return message3;
            }
        }
        /// <summary>
        /// Changes and returns the passed-in set. An admin or dev gets the admin tag from
        /// existingTags when the set lacks it. For anyone else, every tag named "admin" in any
        /// casing is removed.
        /// </summary>
        public static HashSet<ChatTag> ChatTagEnsureProperAdmin(HashSet<ChatTag> chatTagSet, User targetUser, HashSet<ChatTag> existingTags)
        {
            bool isAdmin = targetUser.IsAdminOrDev; // Determine if the target user is an admin or dev

            if (isAdmin && existingTags.Any(c => c.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase) && !chatTagSet.Any(x => x.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase))))
            {
                chatTagSet.Add(existingTags.FirstOrDefault(x => x.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase)));
            }

            if (!isAdmin)
            {
                if (chatTagSet.Any(x => x.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase)) && !isAdmin)
                {
                    chatTagSet.RemoveWhere(x => x.TagName.Equals("admin", StringComparison.OrdinalIgnoreCase));
                }
            }

            return chatTagSet;
        }



        /// <summary>
        /// Picks which heading ConsoleDisplayRemovedAddedTags prints before the tag names.
        /// </summary>
        public enum DisplayRemovedAdded
        {
            Added,
            Removed
        }
        /// <summary>
        /// Prints out to the console a list of all the tags removed or added depending on the type passed in.
        /// </summary>
        /// <param name="type">Added to display console output for added tags, Removed for removed.</param>
        /// <param name="list">The tags to list.</param>
        public static void ConsoleDisplayRemovedAddedTags(DisplayRemovedAdded type, HashSet<ChatTag> list)
        {
            // A null or empty list prints nothing.
            if (list == null)
            {
                return;
            }
            if (list != null && list.Count > 0)
            {
                IEnumerable<string> tempNames;
                if (type == DisplayRemovedAdded.Added)
                {
                    string message = "Added following new EM Chat Tags: ".LocalizeStr();
                    tempNames = list.Select(e => e.TagName);
                    Textual.WriteLine(message + string.Join(", ", tempNames), true);
                }
                if (type == DisplayRemovedAdded.Removed)
                {
                    string message = "Removed obsolete EM Chat Tags: ".LocalizeStr();
                    tempNames = list.Select(e => e.TagName);
                    Textual.WriteLine(message + string.Join(", ", tempNames), true);
                }
            }
        }

        /// <summary>
        /// Unlike FormatTagString, this passes the tag's colors and brackets through without checks
        /// or defaults and always uses TagName. It needs Brackets to hold at least one character; a
        /// single character is used on both sides. A null tag gives an empty string.
        /// </summary>
        public static string FormatSingleTag(ChatTag tag)
        {
            if (tag != null)
            {
                return AddTagFormatters(tag.BracketColor, tag.Brackets[0], tag.Color, tag.Brackets.Length > 1 ? tag.Brackets[1] : tag.Brackets[0], tag.UnderlineColor, tag);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Ensures the default size is 0 if there is a wrong value in the Config
        /// </summary>
        /// <param name="size">The size to check for correct value.</param>
        /// <returns>The default size to use.</returns>
        public static int SetDefaultSize(int size)
        {
            int defaultSize = 0; // Every tag will have a default size of 0.
            // The range -5 to 5 is inclusive, so 3 is returned as it is while 7 or -6 become 0.
            if (size >= -5 && size <= 5)
            {
                return size;
            }
            else
            {
                return defaultSize;
            }
        }
        /// <summary>
        /// Announces when a property has changed and a new save has been done on the config
        /// </summary>
        /// <param name="chatTagName">The name of the tag that was changed.</param>
        /// <param name="memberName">The name of the member that was changed.</param>
        /// <param name="property">The property that was changed.</param>
        /// <returns>Localized text message announcing property was chaned.</returns>
        internal static string MemberPropertyChanged(string chatTagName, string memberName, string property)
        {
            // The arguments are placed in a different order from the parameters: property fills
            // {0}, memberName {1} and chatTagName {2}.
            return "Property {0} of {1} from chat tag {2} has changed. Config file will be updated.".LocalizeFormat(new[] { property, memberName, chatTagName });
        }
    }
}
