// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects, Eco.Gameplay.Components, the net object
// manager of Eco.Shared.Networking): objects at positions with their components; vehicles are physics objects
// with owners, a seat and storage.
using System.Numerics;
using Quaternion = Eco.Shared.Math.Quaternion;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Items;
using Eco.Shared.Math;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject
    {
        private string name;

        public string Name
        {
            get => name;
            set { name = value; Core.Properties.ChangeWatcher.Changed(this, nameof(Name), value); }
        }
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public string MarkedUpName => $"<link>{Name}</link>";
        public List<object> Components { get; } = new();

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        Vector3i INetObject.Position => Position.XYZi();

        /// <summary>Moves the object; the players around see it moved.</summary>
        public void MoveWorldObjectTo(Vector3i position, Quaternion rotation)
        {
            Position = new Vector3(position.X, position.Y, position.Z);
            Rotation = rotation;
            StandIn.Out.Show("world", "moved", $"{Name} {this} to {position}");
        }

        public override string ToString() => $"{Name?.Replace(" ", "")}-{ID}";
    }

    /// <summary>An object the physics engine moves: a vehicle.</summary>
    public partial class PhysicsWorldObject : WorldObject
    {
        public AuthComponent Auth { get; } = new();
        public WorldObjectItem CreatingItem => new(this);

        /// <summary>Hands the object to a physics controller (null: the server) while the condition holds.</summary>
        public void SetPhysicsController(object controller, Func<bool> condition) { }
    }

    public partial class WorldObjectManager : IWorldObjectManager
    {
        public static ThreadSafeAction<WorldObject> WorldObjectRemovedEvent { get; } = new();

        /// <summary>Every object placed in the world.</summary>
        public static List<WorldObject> Objects => NetObjectManager.Default.All.OfType<WorldObject>().ToList();
        public IEnumerable<WorldObject> All => Objects;
        public IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius) => NetObjectManager.Default.GetObjectsWithin(center, radius).OfType<WorldObject>();

        /// <summary>Stand-in only: an object is placed in the world.</summary>
        public static void Add(WorldObject obj) => NetObjectManager.Default.Add(obj);
    }
}

namespace Eco.Shared.Networking
{
    using Eco.Gameplay.Objects;

    /// <summary>The objects the game clients are told about.</summary>
    public partial class NetObjectManager
    {
        public IEnumerable<T> GetNetObjectsOfType<T>() => All.OfType<T>();
        /// <summary>Tells the clients the object moved; shown by the move itself here.</summary>
        public void OnObjectMoved(WorldObject obj) { }
    }
}

namespace Eco.Gameplay.Components
{
    /// <summary>Seats of a vehicle.</summary>
    public partial class MountComponent
    {
        public bool IsMounted { get; set; }
    }
}

namespace Eco.Gameplay.Components.Storage
{
    public partial class PublicStorageComponent
    {
        public Inventory Storage => Inventory;
    }
}
