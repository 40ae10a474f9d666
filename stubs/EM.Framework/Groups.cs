// Replacement of the EM Framework mod's groups of users (Eco.EM.Framework.Groups), kept in memory: the default
// groups, groups made and deleted with the events Chat Tags subscribes to, and users by name (Eco.EM.Framework.Utils).
using Eco.Gameplay.Players;

namespace Eco.EM.Framework.Groups
{
    /// <summary>A user as a group keeps it.</summary>
    public class SimpleGroupUser
    {
        public SimpleGroupUser() { }
        public SimpleGroupUser(User user) { Name = user.Name; SlgID = user.SlgId; SteamID = user.SteamId; }
        public string Name { get; set; }
        public string SlgID { get; set; } = "";
        public string SteamID { get; set; } = "";
    }

    /// <summary>Something whose use groups may permit.</summary>
    public interface IGroupAuthorizable
    {
        string Identifier { get; }
        bool BlackListed { get; set; }
        bool Permit(SimpleGroupUser user);
    }

    public class Group
    {
        /// <summary>Raised with the group's and the user's name when a user is added.</summary>
        public static event Action<string, string> PlayerAdded;
        /// <summary>Raised with the group's and the user's name when a user is removed.</summary>
        public static event Action<string, string> PlayerRemoved;

        public string GroupName { get; set; }
        public HashSet<SimpleGroupUser> GroupUsers { get; set; } = new();

        public bool AddUser(SimpleGroupUser user)
        {
            if (GroupUsers.Any(u => u.Name == user.Name)) return false;
            GroupUsers.Add(user);
            PlayerAdded?.Invoke(GroupName, user.Name);
            return true;
        }

        public bool RemoveUser(SimpleGroupUser user)
        {
            if (GroupUsers.RemoveWhere(u => u.Name == user.Name) == 0) return false;
            PlayerRemoved?.Invoke(GroupName, user.Name);
            return true;
        }
    }

    public partial class GroupsManagerData
    {
        public HashSet<Group> Groups { get; } = new();

        /// <summary>The mod's groups at start: "admin" and "default".</summary>
        public GroupsManagerData()
        {
            GetOrAddGroup("admin");
            GetOrAddGroup("default");
        }

        /// <summary>The group of that name, made when there is none.</summary>
        public Group GetOrAddGroup(string name)
        {
            var group = Groups.FirstOrDefault(g => g.GroupName.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (group != null) return group;
            group = new Group { GroupName = name };
            Groups.Add(group);
            return group;
        }
    }

    public static class GroupsManager
    {
        public static GroupsManagerData Data { get; } = new();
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

namespace Eco.EM.Framework.Utils
{
    public static class PlayerUtils
    {
        public static User GetUser(string name) => UserManager.FindUserByName(name);
        public static User GetUserByName(string name) => UserManager.FindUserByName(name);
    }
}
