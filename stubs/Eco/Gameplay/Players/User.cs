// Stand-in of the Eco server's players (Eco.Gameplay.Players): users kept in memory with their body, skills, stars,
// citizenships, reputation, marked-up names and admins; what a player is shown; users as owners (Eco.Gameplay.Aliases).
using System.Numerics;
using Quaternion = Eco.Shared.Math.Quaternion;
using Eco.Core.Controller;
using Eco.Core.Systems;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Items;
using Eco.Gameplay.Settlements;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Shared.IoC;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Players
{
    public partial class User : SimpleEntry, IController, IChatClient, IAlias
    {
        private static int lastId;
        private Stomach stomach;

        public User(string name, bool isAdmin)
        {
            Id = Interlocked.Increment(ref lastId);
            Name = name;
            IsAdmin = isAdmin;
            Player = new Player(this);
            Client = new Client(this);
        }

        public int Id { get; }
        public string Name { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsOnline { get; set; }
        public string SteamId { get; set; } = "";
        public string SlgId { get; set; } = "";
        public Player Player { get; }
        public Client Client { get; }

        public void MsgLocStr(string text) => Player.MsgLocStr(text);
        public void ErrorLocStr(string text) => Player.ErrorLocStr(text);
        public override string ToString() => Name;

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

        public IEnumerable<Settlement> AllCitizenships => Registrars.Get<Settlement>().Where(s => s.Citizens.Contains(this));
        public Stomach Stomach => stomach ??= new Stomach(this);

        public Skillset Skillset { get; } = new();
        public Talentset Talentset { get; } = new();
        public UserXP UserXP { get; } = new();
        public Inventory Inventory { get; } = new();
        /// <summary>Where the user stands: a new user appears at the stand-in's spawn point.</summary>
        public Vector3 Position { get; set; } = new(10, 60, 10);
        public Quaternion Rotation { get; set; }
        public int SpecialtyPoints => UserXP.StarsAvailable;
        public float XP => UserXP.XP;
        public IEnumerable<Skill> Skills => Skillset.Skills;

        /// <summary>Tells the game clients that a property changed; nothing to show here.</summary>
        public void Changed(string property) { }

        public bool ContainsUser(User user) => user == this;
        public User OneUser() => this;

        public bool DevToolSelected { get; set; }
        public bool ContainsExactAlias(IAlias alias) => alias == this;
    }

    public partial class Player
    {
        public Player(User user) => User = user;

        public User User { get; }
        public Client Client => User.Client;

        public void OpenInfoPanel(string title, string text, string id) => StandIn.Out.Show(User.Name, $"info panel \"{title}\"", text);
        public void MsgLocStr(string text) => StandIn.Out.Show(User.Name, "chat", text);
        public void ErrorLocStr(string text) => StandIn.Out.Show(User.Name, "error", text);
        public void Error(LocString text) => StandIn.Out.Show(User.Name, "error", text);
        public void Feed(string text) => StandIn.Out.Show(User.Name, "feed", text);
        public void Mail(string text) => StandIn.Out.Show(User.Name, "mail", text);

        public void LargeInfoBox(LocString title, LocString text, object extra) => StandIn.Out.Show(User.Name, $"info box \"{title}\"", text);
        public void LargeInfoBox(LocString title, LocString text) => StandIn.Out.Show(User.Name, $"info box \"{title}\"", text);
        public void OkBox(LocString text) => StandIn.Out.Show(User.Name, "ok box", text);
        public Task OkBoxAwaitable(LocString text)
        {
            OkBox(text);
            return Task.CompletedTask;
        }
    }

    public static partial class UserManager
    {
        public static UserConfig Config { get; } = new();
        private static readonly List<User> users = new();

        public static ThreadSafeAction<User> OnUserLoggedIn { get; } = new();
        public static ThreadSafeAction<User> OnUserLoggedOut { get; } = new();
        public static ThreadSafeAction<User> NewUserJoinedEvent { get; } = new();
        public static ThreadSafeAction<User> OnPlayerSkillsChanged { get; } = new();
        public static ThreadSafeAction<User> OnPlayerDefaultsChanged { get; } = new();

        public static IEnumerable<User> Users { get { lock (users) return users.ToList(); } }
        public static List<User> OnlineUsers => Users.Where(u => u.IsOnline).ToList();
        public static IEnumerable<User> Admins => Users.Where(u => u.IsAdmin);

        public static User FindUserByName(string name) => Users.FirstOrDefault(u => u.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The user of that name or id.</summary>
        public static User FindUser(string nameOrId) => FindUserByName(nameOrId) ?? Users.FirstOrDefault(u => HasId(u, nameOrId, nameOrId));

        public static User FindUserById(string steamId, string slgId) => Users.FirstOrDefault(u => HasId(u, steamId, slgId));

        private static bool HasId(User user, string steamId, string slgId)
            => (!string.IsNullOrEmpty(steamId) && user.SteamId == steamId) || (!string.IsNullOrEmpty(slgId) && user.SlgId == slgId);

        /// <summary>Stand-in only: a new user joins the server.</summary>
        public static User AddUser(string name, bool isAdmin) => AddUser(new User(name, isAdmin));

        /// <summary>Stand-in only: a new user, made beforehand, joins the server.</summary>
        public static User AddUser(User user)
        {
            lock (users) users.Add(user);
            NewUserJoinedEvent.Invoke(user);
            return user;
        }

        /// <summary>Stand-in only: a user logs in or out.</summary>
        public static void SetOnline(User user, bool online)
        {
            if (user.IsOnline == online) return;
            user.IsOnline = online;
            (online ? OnUserLoggedIn : OnUserLoggedOut).Invoke(user);
        }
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

    /// <summary>Stars: specialty points free to spend and earned in all, and experience.</summary>
    public partial class UserXP
    {
        public int StarsAvailable { get; set; } = 1;
        public int TotalStarsEarned { get; set; }
        public float XP { get; set; }
        public void AddStars(int amount) => StarsAvailable += amount;
        public void AddExperience(float amount) => XP += amount;
    }
}
