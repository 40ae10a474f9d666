using Eco.Gameplay.Players;

namespace Eco.Welbeto.Entities
{
    /// <summary>
    /// A user as kept in the config files: name and ids. Two members with the same name and ids are equal.
    /// </summary>
    public class Member : IEquatable<Member>
    {
        public string Name { get; set; }
        public string SlgId { get; set; }
        public string SteamId { get; set; }

        /// <summary>
        /// A null user converts to a null member. Name and ids are read at conversion, so later
        /// changes to the user are not seen.
        /// </summary>
        public static implicit operator Member(User user) => user == null ? null : new Member { Name = user.Name, SlgId = user.SlgId, SteamId = user.SteamId };

        /// <summary>
        /// All three fields are compared ordinally and case-sensitively, so "Bob" and "bob" are
        /// different members.
        /// </summary>
        public bool Equals(Member other) => other is not null && Name == other.Name && SlgId == other.SlgId && SteamId == other.SteamId;
        public override bool Equals(object obj) => Equals(obj as Member);
        /// <summary>
        /// Hashes the same fields that Equals compares, so equal members land together in sets and
        /// dictionary keys.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Name, SlgId, SteamId);
        /// <summary>
        /// Two nulls are equal. Null never equals a non-null member.
        /// </summary>
        public static bool operator ==(Member a, Member b) => a?.Equals(b) ?? b is null;
        public static bool operator !=(Member a, Member b) => !(a == b);
        public override string ToString() => Name;
    }
}
