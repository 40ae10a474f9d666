// Replacement of the EM Framework mod's groups of users (Eco.EM.Framework.Groups): the default groups, and
// groups made and deleted, with the events Chat Tags subscribes to.
namespace Eco.EM.Framework.Groups
{
    public partial class GroupsManagerData
    {
        /// <summary>The mod's groups at start: "admin" and "default".</summary>
        public GroupsManagerData()
        {
            GetOrAddGroup("admin");
            GetOrAddGroup("default");
        }
    }

    public static partial class GroupsData
    {
        /// <summary>Raised with the group's name when a group is made.</summary>
        public static event Action<string> GroupCreated;
        /// <summary>Raised with the group's name when a group is deleted.</summary>
        public static event Action<string> GroupDeleted;

        /// <summary>Makes the group, unless there is one of that name.</summary>
        public static Group CreateGroup(string name)
        {
            var group = GroupsManager.Data.Groups.FirstOrDefault(g => g.GroupName.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (group != null) return group;
            group = GroupsManager.Data.GetOrAddGroup(name);
            GroupCreated?.Invoke(name);
            return group;
        }

        /// <summary>Deletes the group; false when there is none of that name.</summary>
        public static bool DeleteGroup(string name)
        {
            if (GroupsManager.Data.Groups.RemoveWhere(g => g.GroupName.Equals(name, StringComparison.OrdinalIgnoreCase)) == 0) return false;
            GroupDeleted?.Invoke(name);
            return true;
        }
    }
}

namespace Eco.EM.Framework.Data
{
    // The mod's data namespace: WelbetoToolbox imports it and calls nothing in it.
    internal static partial class Namespace { }
}
