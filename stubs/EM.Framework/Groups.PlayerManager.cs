// Replacement of the EM Framework mod's groups data (Eco.EM.Framework.Groups): the events of groups made and removed.
namespace Eco.EM.Framework.Groups
{
    public static partial class GroupsData
    {
        /// <summary>Raised with the group's name when a group is made.</summary>
        public static event Action<string> GroupCreated;
        /// <summary>Raised with the group's name when a group is removed.</summary>
        public static event Action<string> GroupDeleted;
    }
}
