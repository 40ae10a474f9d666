// Stand-in of the Eco server's Eco.Shared.Utils: the collection helpers Chat Tags calls.
namespace Eco.Shared.Utils
{
    public static partial class EnumerableExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }
}
