// Stand-in of the Eco server's Eco.Shared.Utils, Eco.Shared and Eco.Core.Utils helpers that WelbetoToolbox calls.
namespace Eco.Shared
{
    public static class EcoVersion
    {
        public static string VersionNumber => "0.11.0";
        public static Version Version => new(VersionNumber);
    }
}

namespace Eco.Shared.Utils
{
    public static class Text
    {
        /// <summary>A text that copies <paramref name="link"/> when clicked.</summary>
        public static string Link(string text, string link) => $"<link=\"{link}\">{text}</link>";
    }

    public static partial class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList()) action(item);
        }
    }
}

namespace Eco.Core.Utils
{
    /// <summary>Passed to a plug-in's Initialize; the stand-in reports no progress.</summary>
    public class TimedTask { }

    /// <summary>A list of listeners that any thread may add to and invoke.</summary>
    public class ThreadSafeAction<T>
    {
        private readonly List<Action<T>> actions = new();
        public void Add(Action<T> action) { lock (actions) actions.Add(action); }
        public void Remove(Action<T> action) { lock (actions) actions.Remove(action); }
        public void Invoke(T value)
        {
            Action<T>[] copy;
            lock (actions) copy = actions.ToArray();
            foreach (var action in copy) action(value);
        }
    }
}
