using Eco.Core.Utils;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Look-ups on the server's dictionaries.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>The key stored in the dictionary that equals <paramref name="key"/>.</summary>
        public static bool TryGetKey<TKey, TValue>(this ThreadSafeDictionary<TKey, TValue> dictionary, TKey key, out TKey storedKey)
        {
            // A linear scan over the keys that returns the instance actually stored. storedKey is
            // default(TKey) when no key matches.
            storedKey = dictionary.Keys.FirstOrDefault(k => Equals(k, key));
            return dictionary.ContainsKey(key);
        }
    }
}
