// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects): placed objects are net objects with an id,
// owners and components (such as a storage); mining rubble lies on the ground.
using System.Numerics;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject : INetObject, ILinkable
    {
        public int ID { get; } = NetObjectManager.NextId();
        public IAlias Owners { get; set; }

        public bool HasComponent<T>() => Components.OfType<T>().Any();
        public LocString UILinkContent() => new(Name);
    }

    /// <summary>The server's world objects, as a service.</summary>
    public partial interface IWorldObjectManager
    {
        IEnumerable<WorldObject> All { get; }
        IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius);
    }

    public partial class RubbleObject : INetObject
    {
        public RubbleObject(Vector3i position) { ID = NetObjectManager.NextId(); Position = position; }

        public int ID { get; }
        public Vector3i Position { get; }

        public void Destroy() => NetObjectManager.Default.Remove(this);
    }
}
