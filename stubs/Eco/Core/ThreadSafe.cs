// Stand-in of the Eco server's thread-safe collections (Eco.Core.Utils). The stand-in runs one line at a time,
// so each is the plain collection it wraps.
using System.Collections.Concurrent;

namespace Eco.Core.Utils
{
    public partial class ThreadSafeList<T> : List<T> { }

    public partial class ThreadSafeHashSet<T> : HashSet<T> { }

    public partial class ThreadSafeDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public bool TryRemove(TKey key) => TryRemove(key, out _);
    }
}

namespace Eco.Core.Utils.Logging
{
    // The server's logging namespace: WelbetoToolbox imports it and calls nothing in it.
    internal static partial class Namespace { }
}
