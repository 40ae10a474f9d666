// Stand-in of the Eco server's players (Eco.Gameplay.Players): users kept in memory.
using Eco.Core.Utils;
using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Players
{
    public partial class User : IChatClient
    {
        private static int lastId;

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
    }

    public partial class Player
    {
        public Player(User user) => User = user;

        public User User { get; }

        public void OpenInfoPanel(string title, string text, string id) => StandIn.Out.Show(User.Name, $"info panel \"{title}\"", text);
        public void MsgLocStr(string text) => StandIn.Out.Show(User.Name, "chat", text);
        public void ErrorLocStr(string text) => StandIn.Out.Show(User.Name, "error", text);
        public void Feed(string text) => StandIn.Out.Show(User.Name, "feed", text);
        public void Mail(string text) => StandIn.Out.Show(User.Name, "mail", text);
    }

    public static partial class UserManager
    {
        private static readonly List<User> users = new();

        public static ThreadSafeAction<User> OnUserLoggedIn { get; } = new();
        public static ThreadSafeAction<User> OnUserLoggedOut { get; } = new();
        public static ThreadSafeAction<User> NewUserJoinedEvent { get; } = new();

        public static IEnumerable<User> Users { get { lock (users) return users.ToList(); } }
        public static List<User> OnlineUsers => Users.Where(u => u.IsOnline).ToList();

        public static User FindUserByName(string name) => Users.FirstOrDefault(u => u.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Stand-in only: a new user joins the server.</summary>
        public static User AddUser(string name, bool isAdmin)
        {
            var user = new User(name, isAdmin);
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
}

namespace Eco.Gameplay.Systems.Chat
{
    /// <summary>Who typed a command: a user, or the server's RCON console.</summary>
    public interface IChatClient
    {
        string Name { get; }
        void MsgLocStr(string text);
        void ErrorLocStr(string text);
    }
}
