/*
 * Holds one chat tag's settings, looks and member lists, and is saved and loaded with
 * Newtonsoft.Json. The rendered strings are marked JsonIgnore, so they are never saved and stay
 * null after loading until other code sets them. Membership checks turn a User into a Member and
 * compare by value (name, SlgId and SteamId) through Player.HasUserAsMember. The UILink extension
 * picks one of the rendered strings by TagStringType and wraps it in a link.
 */
using Eco.Core.Controller;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Localization;
using Newtonsoft.Json;
using Player = Eco.Welbeto.Helpers.Player;
using static Eco.Welbeto.ChatTags.Config;

namespace Eco.Welbeto.ChatTags.Entities
{
    /// <summary>
    /// A chat tag: its looks, where it shows, and the members who carry it (kept in ChatTags.json).
    /// </summary>
    public class ChatTag : ILinkable, IController
    {
        public string TagName { get; set; }
        public TagType Type { get; set; } = TagType.Manual;

        public bool ShowInChat { get; set; } = true;
        public bool ShowInUI { get; set; } = true;
        public bool ShowInUserTooltip { get; set; } = true;
        public bool ShowInObjectives { get; set; } = true;
        /// <summary>
        /// False by default; HasWrongSelfAssignProps flags it when it is set on an EMGroup tag.
        /// </summary>
        public bool IsSelfAssignable { get; set; }

        public string Color { get; set; } = "#FFFF00";
        public string Brackets { get; set; } = "[]";
        public string BracketColor { get; set; } = "#FDE698";
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public string UnderlineColor { get; set; } = "#FDE698";
        public int SizeInUserTooltip { get; set; } = 16;
        public int Priority { get; set; }

        public string TextInChat { get; set; } = "";
        public string TextInUI { get; set; } = "";
        public string TextInObjectives { get; set; } = "";
        public string TooltipText { get; set; } = "";
        public string RoleDescriptionOnHover { get; set; } = "";

        /// <summary>
        /// Stores value copies of users, not User objects, so a user whose name or ids change no
        /// longer matches an entry.
        /// </summary>
        public List<Member> Members { get; set; } = new();
        /// <summary>
        /// A second list with the same value matching as Members.
        /// </summary>
        public List<Member> HideForMembers { get; set; } = new();

        /// <summary>The tag as made by the Style helpers, rebuilt whenever the tag changes.</summary>
        [JsonIgnore] public string TagString { get; set; }
        /// <summary>
        /// Not saved; null after loading until built.
        /// </summary>
        [JsonIgnore] public string ChatString { get; set; }
        [JsonIgnore] public string TooltipString { get; set; }
        [JsonIgnore] public string UIString { get; set; }
        [JsonIgnore] public string ObjectivesString { get; set; }

        /// <summary>
        /// A null user becomes a null Member, which matches no non-null entry, so the result is
        /// false.
        /// </summary>
        public bool HasMember(User user) => Members.Any(m => Player.HasUserAsMember(user, m));
        public void AddMember(Member member) => Members.Add(member);
        /// <summary>
        /// List.Remove drops only the first equal entry, so if a member is listed twice one copy
        /// remains.
        /// </summary>
        public void RemoveMember(Member member) => Members.Remove(member);

        public bool HasHiddenMember(User user) => HideForMembers.Any(m => Player.HasUserAsMember(user, m));
        /// <summary>
        /// Returns the stored entry, or null when none matches.
        /// </summary>
        public Member GetHiddenMember(User user) => HideForMembers.FirstOrDefault(m => Player.HasUserAsMember(user, m));
        public void AddHiddenMember(Member member) => HideForMembers.Add(member);
        public void RemoveHiddenMember(Member member) => HideForMembers.Remove(member);

        /// <summary>The users of the members that the server knows.</summary>
        public List<User> GetAllTagUsers() => Members.Select(m => UserManager.FindUserByName(m.Name)).Where(u => u != null).ToList();

        /// <summary>
        /// Replaces the list with a new list built from the sequence.
        /// </summary>
        public void SetMembers(IEnumerable<Member> members) => Members = members.ToList();

        /// <summary>
        /// Uses Member equality, so "Ann" with two different SteamIds counts as two members, not a
        /// duplicate.
        /// </summary>
        public bool HasMemberDuplicates() => Members.Distinct().Count() != Members.Count || HideForMembers.Distinct().Count() != HideForMembers.Count;

        public void RemoveMemberDuplicates()
        {
            // Distinct keeps the first of each set of equal entries, in their original order.
            Members = Members.Distinct().ToList();
            HideForMembers = HideForMembers.Distinct().ToList();
        }

        /// <summary>An EM group tag cannot be self-assigned.</summary>
        public bool HasWrongSelfAssignProps() => Type == TagType.EMGroup && IsSelfAssignable;

        /// <summary>
        /// Clears only the flag and leaves Type unchanged.
        /// </summary>
        public void FixSelfAssigned() => IsSelfAssignable = false;

        /// <summary>
        /// Falls back to TagName while TagString has not been built.
        /// </summary>
        public LocString UILinkContent() => new(TagString ?? TagName);

        public override string ToString() => TagName;
    }

    /// <summary>
    /// Any TagStringType other than the three listed gets UIString, and the chosen string may be
    /// null if it has not been built.
    /// </summary>
    public static class ChatTagExtensions
    {
        /// <summary>A link to the tag showing its text for chat, tooltips, objectives or the UI.</summary>
        public static LocString UILink(this ChatTag tag, TagStringType type) => tag.UILink(new LocString(type switch
        {
            TagStringType.ChatString => tag.ChatString,
            TagStringType.Tooltip => tag.TooltipString,
            TagStringType.Objectives => tag.ObjectivesString,
            _ => tag.UIString,
        }));
    }
}
