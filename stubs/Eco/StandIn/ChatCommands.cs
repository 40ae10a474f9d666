// Stand-in of the Eco server's chat command service: it finds the [ChatCommandHandler] classes of the loaded
// assemblies and runs a typed "/command arg1, arg2" line as the server would.
using System.Globalization;
using System.Reflection;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;

namespace Eco.StandIn
{
    /// <summary>The server console, as a caller of commands over RCON.</summary>
    public class RconClient : IChatClient
    {
        public string Name => "RCON";
        public void MsgLocStr(string text) => Out.Show(Name, "chat", text);
        public void ErrorLocStr(string text) => Out.Show(Name, "error", text);
    }

    public static class ChatCommands
    {
        private record Command(MethodInfo Method, ChatAuthorizationLevel Level);

        private static Dictionary<string, Command> commands;

        /// <summary>Converters for argument types beyond the plain ones: (caller, text) to value.</summary>
        public static Dictionary<Type, Func<IChatClient, string, object>> Converters { get; } = new();

        private static Dictionary<string, Command> Load()
        {
            var found = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
            var handlers = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetTypes()).Where(t => t.GetCustomAttribute<ChatCommandHandlerAttribute>() != null);
            foreach (var method in handlers.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (method.GetCustomAttribute<ChatCommandAttribute>() is { } root)
                {
                    found[method.Name] = new Command(method, root.Level);
                    if (!string.IsNullOrEmpty(root.ShortCut) && !root.ShortCut.Contains(' ')) found.TryAdd(root.ShortCut, found[method.Name]);
                }
                if (method.GetCustomAttribute<ChatSubCommandAttribute>() is { } sub)
                {
                    found[sub.Parent + " " + method.Name] = new Command(method, sub.Level);
                    if (string.IsNullOrEmpty(sub.ShortCut)) continue;
                    found[sub.ShortCut] = found[sub.Parent + " " + method.Name];
                    found[sub.Parent + " " + sub.ShortCut] = found[sub.ShortCut];
                }
            }
            return found;
        }

        /// <summary>Runs a line that starts with "/" for the caller; answers what the server would.</summary>
        public static void Run(IChatClient caller, string line)
        {
            commands ??= Load();
            var text = line.Trim().TrimStart('/');
            var space = text.IndexOf(' ');
            var name = space < 0 ? text : text[..space];
            var rest = space < 0 ? "" : text[(space + 1)..].Trim();
            if (rest.Length > 0)
            {
                var second = rest.Split(' ', 2);
                if (commands.ContainsKey(name + " " + second[0].TrimEnd(',')))
                {
                    name = name + " " + second[0].TrimEnd(',');
                    rest = second.Length > 1 ? second[1].Trim() : "";
                }
            }
            if (!commands.TryGetValue(name, out var command))
            {
                Reply(caller, "error", $"Unknown command /{name}.");
                return;
            }
            if (caller is User user && !Allowed(user, command.Level))
            {
                Reply(caller, "error", $"You are not authorized to use /{name} ({command.Level} only).");
                return;
            }

            var parameters = command.Method.GetParameters();
            var args = new object[parameters.Length];
            var given = rest.Length == 0 ? new List<string>() : rest.Split(',').Select(a => a.Trim()).ToList();
            if (parameters.Length > 1 && given.Count > parameters.Length - 1 && parameters[^1].ParameterType == typeof(string))
            {
                var joined = string.Join(", ", given.Skip(parameters.Length - 2));
                given = given.Take(parameters.Length - 2).Append(joined).ToList();
            }
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (i == 0 && typeof(IChatClient).IsAssignableFrom(parameter.ParameterType))
                {
                    if (!parameter.ParameterType.IsInstanceOfType(caller))
                    {
                        Reply(caller, "error", $"/{name} can only be used by a player.");
                        return;
                    }
                    args[0] = caller;
                    continue;
                }
                var index = parameters.Length > 0 && typeof(IChatClient).IsAssignableFrom(parameters[0].ParameterType) ? i - 1 : i;
                if (index >= given.Count || given[index].Length == 0)
                {
                    if (!parameter.HasDefaultValue)
                    {
                        Reply(caller, "error", $"Missing argument {parameter.Name} ({parameter.ParameterType.Name}) for /{name}.");
                        return;
                    }
                    args[i] = parameter.DefaultValue;
                    continue;
                }
                try
                {
                    args[i] = Convert(caller, parameter.ParameterType, given[index]);
                }
                catch (Exception)
                {
                    args[i] = null;
                }
                if (args[i] == null)
                {
                    Reply(caller, "error", $"Bad argument {parameter.Name}: \"{given[index]}\" is not a {parameter.ParameterType.Name}.");
                    return;
                }
            }

            try
            {
                var result = command.Method.Invoke(null, args);
                if (result is Task task) task.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException { InnerException: { } ie } ? ie : e;
                Reply(caller, "error", $"/{name} failed: {inner.GetType().Name}: {inner.Message}");
                Console.Error.WriteLine(inner);
            }
        }

        private static bool Allowed(User user, ChatAuthorizationLevel level) => level == ChatAuthorizationLevel.User || user.IsAdmin;

        private static object Convert(IChatClient caller, Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(User)) return UserManager.FindUserByName(text);
            return Converters.TryGetValue(type, out var converter) ? converter(caller, text) : null;
        }

        private static void Reply(IChatClient caller, string kind, string text) => Out.Show(caller.Name, kind, text);
    }
}
