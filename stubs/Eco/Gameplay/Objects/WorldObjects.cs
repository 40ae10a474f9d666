// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects): placed objects with a position, owners
// and components (such as a storage), and mining rubble lying on the ground.
using System.Numerics;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject : INetObject, ILinkable
    {
        public WorldObject(string name, Vector3 position, IAlias owners, params object[] components)
        {
            ID = NetObjectManager.NextId();
            Name = name;
            Position = position;
            Owners = owners;
            Components = components.ToList();
        }

        public int ID { get; }
        public string Name { get; }
        public Vector3 Position { get; }
        public IAlias Owners { get; }
        public List<object> Components { get; }

        public bool HasComponent<T>() => Components.OfType<T>().Any();
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public LocString UILinkContent() => new(ToString());
        public override string ToString() => $"{Name} #{ID}";
    }

    public partial interface IWorldObjectManager
    {
        IEnumerable<WorldObject> All { get; }
        IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius);
    }

    public partial class RubbleObject : INetObject
    {
        public RubbleObject(Vector3 position) { ID = NetObjectManager.NextId(); Position = position; }

        public int ID { get; }
        public Vector3 Position { get; }

        public void Destroy() => NetObjectManager.Default.Remove(this);
    }
}
