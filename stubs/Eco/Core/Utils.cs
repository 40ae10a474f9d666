// Stand-in of the Eco server's Eco.Core.Utils: thread-safe collections and actions, and the task passed to a
// plug-in's Initialize. The stand-in runs one line at a time, so each collection is the plain collection it wraps,
// and, like a thread-safe collection, is enumerated through a copy, so it may change while it is enumerated.
using System.Collections.Concurrent;

namespace Eco.Core.Utils
{
    public partial class ThreadSafeList<T> : List<T>, IEnumerable<T>
    {
        public new IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();
    }

    public partial class ThreadSafeHashSet<T> : HashSet<T>, IEnumerable<T>
    {
        public new IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)this.ToArray()).GetEnumerator();
    }

    public partial class ThreadSafeDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public bool TryRemove(TKey key) => TryRemove(key, out _);
    }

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

    /// <summary>Passed to a plug-in's Initialize; the stand-in reports no progress.</summary>
    public class TimedTask { }
}
