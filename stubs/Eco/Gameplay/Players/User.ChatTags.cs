// Stand-in of the Eco server's players (Eco.Gameplay.Players): the members Chat Tags calls: the names the
// server shows (through the user mark-up service), reputation, admins and look-ups.
using Eco.Core.Controller;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Shared.IoC;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Players
{
    public partial class User : SimpleEntry, IController
    {
        public float Reputation { get; set; }
        public bool IsAdminOrDev => IsAdmin;

        /// <summary>The name as the server shows it in the UI (name tags, lists).</summary>
        public LocString MarkedUpName => MarkUp.MarkUpName(this);
        /// <summary>The name as the server shows it on chat lines.</summary>
        public LocString MarkedUpChatTag => MarkUp.MarkUpChatTag(this);
        /// <summary>The name with the reputation, as the server shows it in reputation and objective views.</summary>
        public LocString MarkedUpReputationAndName => MarkUp.MarkUpReputationAndName(this);

        private static IUserMarkUpService MarkUp => ServiceHolder<IUserMarkUpService>.Obj;

        public override LocString UILinkContent() => new(Name);

        /// <summary>A link to the user, with the reputation.</summary>
        public LocString RepUILink() => new($"{this.UILink()} ({Reputation:0.##} reputation)");
    }

    public partial class Player
    {
        public void LargeInfoBox(LocString title, LocString text, object extra) => StandIn.Out.Show(User.Name, $"info box \"{title}\"", text);
    }

    public static partial class UserManager
    {
        public static UserConfig Config { get; } = new();

        public static IEnumerable<User> Admins => Users.Where(u => u.IsAdmin);

        /// <summary>The user of that name or id.</summary>
        public static User FindUser(string nameOrId) => FindUserByName(nameOrId) ?? Users.FirstOrDefault(u => HasId(u, nameOrId, nameOrId));

        public static User FindUserById(string steamId, string slgId) => Users.FirstOrDefault(u => HasId(u, steamId, slgId));

        private static bool HasId(User user, string steamId, string slgId)
            => (!string.IsNullOrEmpty(steamId) && user.SteamId == steamId) || (!string.IsNullOrEmpty(slgId) && user.SlgId == slgId);
    }

    /// <summary>The server's user settings.</summary>
    public partial class UserConfig
    {
        public UserPermissions UserPermission { get; } = new();
    }

    public partial class UserPermissions
    {
        public AdminList Admins { get; } = new();
    }

    /// <summary>The server's admins, by user id (the stand-in's users are known by their name).</summary>
    public partial class AdminList
    {
        public Eco.Core.Utils.ThreadSafeAction<string> UserIDAddedEvent { get; } = new();
        public Eco.Core.Utils.ThreadSafeAction<string> UserIDRemovedEvent { get; } = new();

        /// <summary>Stand-in only: the user becomes an admin.</summary>
        public void Add(User user)
        {
            user.IsAdmin = true;
            UserIDAddedEvent.Invoke(user.Name);
        }

        /// <summary>Stand-in only: the user is no longer an admin.</summary>
        public void Remove(User user)
        {
            user.IsAdmin = false;
            UserIDRemovedEvent.Invoke(user.Name);
        }
    }

    /// <summary>Marks up a user's name wherever the server shows it.</summary>
    public interface IUserMarkUpService
    {
        LocString MarkUpName(User user);
        LocString MarkUpChatTag(User user);
        LocString MarkUpReputationAndName(User user);
    }

    /// <summary>The server's own mark-up: the plain link to the user.</summary>
    public partial class UserMarkUpService : IUserMarkUpService
    {
        public LocString MarkUpName(User user) => user.UILink();
        public LocString MarkUpChatTag(User user) => user.UILink();
        public LocString MarkUpReputationAndName(User user) => user.RepUILink();
    }
}
