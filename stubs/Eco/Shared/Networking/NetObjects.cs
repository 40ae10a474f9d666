// Stand-in of the Eco server's networked objects (Eco.Shared.Networking): every object placed in the world
// (rubble, trees, world objects) is kept in one list in memory, which the game clients are told about.
using System.Numerics;
using Eco.Gameplay.Objects;
using Eco.Shared.Math;

namespace Eco.Shared.Networking
{
    public partial interface INetObject
    {
        int ID { get; }
        Vector3i Position { get; }
    }

    /// <summary>The objects the game clients are told about.</summary>
    public partial class NetObjectManager
    {
        private static int lastId;
        private readonly List<INetObject> objects = new();

        public static NetObjectManager Default { get; } = new();

        public IEnumerable<INetObject> All { get { lock (objects) return objects.ToList(); } }

        public IEnumerable<INetObject> GetObjectsWithin(Vector2 center, float radius) => All.Where(o => Vector2.Distance(new(o.Position.X, o.Position.Z), center) <= radius);

        /// <summary>Stand-in only: a new id for an object placed in the world.</summary>
        public static int NextId() => Interlocked.Increment(ref lastId);

        /// <summary>Stand-in only: the object appears in the world.</summary>
        public void Add(INetObject obj) { lock (objects) objects.Add(obj); }

        /// <summary>Stand-in only: the object is gone from the world.</summary>
        public void Remove(INetObject obj) { lock (objects) objects.Remove(obj); }

        public IEnumerable<T> GetNetObjectsOfType<T>() => All.OfType<T>();
        /// <summary>Tells the clients the object moved; shown by the move itself here.</summary>
        public void OnObjectMoved(WorldObject obj) { }
    }
}
