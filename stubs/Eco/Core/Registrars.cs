// Stand-in of the Eco server's registrars (Eco.Core.Systems): the objects of the world, looked up by type.
namespace Eco.Core.Systems
{
    public static partial class Registrars
    {
        private static readonly List<object> objects = new();

        /// <summary>Every registered object of the type; the stand-in's world registers none.</summary>
        public static IEnumerable<T> All<T>() => Enumerable.Empty<T>();

        public static IEnumerable<T> Get<T>()
        {
            lock (objects) return objects.OfType<T>().ToList();
        }

        /// <summary>Stand-in only: a new object of the world is registered.</summary>
        public static void Add(object obj)
        {
            lock (objects) objects.Add(obj);
        }
    }
}
