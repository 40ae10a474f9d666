// The lines of what Chat Tags reacts to: admins made and removed, EM groups, reputation, and what a player sees
// of another (tooltips, name tag).
using Eco.EM.Framework.Groups;
using Eco.Gameplay.Economy.Reputation;
using Eco.Gameplay.Players;
using Eco.StandIn;

namespace EcoServer
{
    public static partial class Lines
    {
        /// <summary>admin-add NAME, admin-remove NAME: the server's admin list gains or loses the user.</summary>
        [Line("admin-add")]
        private static void AdminAdd(string[] words) => UserManager.Config.UserPermission.Admins.Add(UserNamed(words[0]));

        [Line("admin-remove")]
        private static void AdminRemove(string[] words) => UserManager.Config.UserPermission.Admins.Remove(UserNamed(words[0]));

        /// <summary>group-create GROUP, group-delete GROUP: an EM Framework group is made or deleted.</summary>
        [Line("group-create")]
        private static void GroupCreate(string[] words) => GroupsData.CreateGroup(words[0]);

        [Line("group-delete")]
        private static void GroupDelete(string[] words) => GroupsData.DeleteGroup(words[0]);

        /// <summary>group-add GROUP NAME, group-remove GROUP NAME: the user is put into the EM group or taken out.</summary>
        [Line("group-add")]
        private static void GroupAdd(string[] words) => GroupNamed(words[0]).AddUser(new SimpleGroupUser(UserNamed(words[1])));

        [Line("group-remove")]
        private static void GroupRemove(string[] words) => GroupNamed(words[0]).RemoveUser(new SimpleGroupUser(UserNamed(words[1])));

        private static Group GroupNamed(string name) => GroupsManager.Data.Groups.FirstOrDefault(g => g.GroupName.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException($"no group named {name}");

        /// <summary>reputation NAME N: the user's reputation becomes N.</summary>
        [Line("reputation")]
        private static void Reputation(string[] words) => ReputationManager.SetReputation(UserNamed(words[0]), float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>hover NAME LINK: the player hovers over a link shown to them ("User:Ann", "ChatTag:Admin") and sees its tooltip.</summary>
        [Line("hover")]
        private static void HoverOver(string[] words)
        {
            if (!Hover.Show(UserNamed(words[0]), string.Join(' ', words.Skip(1)))) throw new ArgumentException($"no link {string.Join(' ', words.Skip(1))} was shown");
        }

        /// <summary>look NAME OTHER: the player looks at another: the other's name tag and their name with reputation.</summary>
        [Line("look")]
        private static void Look(string[] words)
        {
            var viewer = UserNamed(words[0]).Name;
            var other = UserNamed(words[1]);
            Out.Show(viewer, "name tag", other.MarkedUpName);
            Out.Show(viewer, "reputation", other.MarkedUpReputationAndName);
        }
    }
}
