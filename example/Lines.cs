// The lines the example reads: each [Line] method is one line form, named by its first word.
using System.Reflection;
using Eco.Gameplay.Players;
using Eco.StandIn;
using Microsoft.Extensions.Time.Testing;

namespace EcoServer
{
    [AttributeUsage(AttributeTargets.Method)]
    public class LineAttribute(string verb) : Attribute
    {
        public string Verb { get; } = verb;
    }

    public static partial class Lines
    {
        /// <summary>The server's clock: it moves with real time, and jumps ahead with "skip".</summary>
        public static FakeTimeProvider Clock { get; } = new(DateTimeOffset.UtcNow);

        private static readonly object clockLock = new();

        private static readonly Dictionary<string, MethodInfo> forms = typeof(Lines).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(m => m.GetCustomAttribute<LineAttribute>() != null)
            .ToDictionary(m => m.GetCustomAttribute<LineAttribute>().Verb, StringComparer.OrdinalIgnoreCase);

        public static void StartClock() => new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(1000);
                Advance(1);
            }
        }) { IsBackground = true }.Start();

        private static void Advance(int seconds)
        {
            lock (clockLock) Clock.Advance(TimeSpan.FromSeconds(seconds));
        }

        public static void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith('#')) return;
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (!forms.TryGetValue(words[0], out var form))
            {
                Console.WriteLine($"Unknown line: {line}");
                return;
            }
            try
            {
                form.Invoke(null, [words.Skip(1).ToArray()]);
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException { InnerException: { } ie } ? ie : e;
                Console.WriteLine($"Line failed: {line}: {inner.Message}");
            }
        }

        private static User UserNamed(string name) => UserManager.FindUserByName(name) ?? throw new ArgumentException($"no user named {name}");

        /// <summary>join NAME [admin]: a new player joins the server for the first time and logs in.</summary>
        [Line("join")]
        private static void Join(string[] words)
        {
            var user = UserManager.AddUser(words[0], words.Skip(1).Contains("admin"));
            UserManager.SetOnline(user, true);
        }

        /// <summary>login NAME, logout NAME</summary>
        [Line("login")]
        private static void Login(string[] words) => UserManager.SetOnline(UserNamed(words[0]), true);

        [Line("logout")]
        private static void Logout(string[] words) => UserManager.SetOnline(UserNamed(words[0]), false);

        /// <summary>say NAME TEXT: the player types a chat line; one that starts with "/" is a command.</summary>
        [Line("say")]
        private static void Say(string[] words)
        {
            var user = UserNamed(words[0]);
            var text = string.Join(' ', words.Skip(1));
            if (text.StartsWith('/')) ChatCommands.Run(user, text);
            else Out.Show("chat", user.MarkedUpChatTag, text);
        }

        /// <summary>rcon /COMMAND: a command typed in the server's RCON console.</summary>
        [Line("rcon")]
        private static void Rcon(string[] words) => ChatCommands.Run(new RconClient(), string.Join(' ', words));

        /// <summary>answer NAME yes|no: the player's answer to the next popup that asks a question.</summary>
        [Line("answer")]
        private static void Answer(string[] words)
        {
            var answers = UserNamed(words[0]).Client.Answers;
            lock (answers) answers.Enqueue(words[1].Equals("yes", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>echo TEXT: prints TEXT, to mark a point in a script.</summary>
        [Line("echo")]
        private static void Echo(string[] words) => Console.WriteLine(string.Join(' ', words));

        /// <summary>wait N: N seconds of real time pass.</summary>
        [Line("wait")]
        private static void Wait(string[] words) => Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[0])));

        /// <summary>skip N: the server's clock jumps N seconds ahead; the timers tick N times.</summary>
        [Line("skip")]
        private static void Skip(string[] words)
        {
            for (var i = 0; i < int.Parse(words[0]); i++) Advance(1);
        }
    }
}
