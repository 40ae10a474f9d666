// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects): net objects with an id, a position, owners and
// components (such as a storage); vehicles are physics objects; mining rubble lies on the ground.
using System.Numerics;
using Quaternion = Eco.Shared.Math.Quaternion;
using Eco.Core.Controller;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.SharedTypes;
using Eco.Shared.Utils;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject : INetObject, ILinkable, INamed, IController
    {
        private string name;

        public int ID { get; } = NetObjectManager.NextId();
        public IAlias Owners { get; set; }
        public string Name
        {
            get => name;
            set { name = value; Core.Properties.ChangeWatcher.Changed(this, nameof(Name), value); }
        }
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public string MarkedUpName => $"<link>{Name}</link>";
        public List<object> Components { get; } = new();

        public bool HasComponent<T>() => Components.OfType<T>().Any();
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) where T : WorldObjectComponent
        {
            component = Components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public LocString UILinkContent() => new(Name);
        Vector3i INetObject.Position => Position.XYZi();
        public PlotPos PlotPos() => Position.XYZi().XZ.ToPlotPos();

        /// <summary>Whether the object lets anyone do the action whatever the owners say: not by default.</summary>
        public virtual LazyResult ShouldOverrideAuth(GameAction action) => LazyResult.FailedNoMessage;

        /// <summary>Moves the object; the players around see it moved.</summary>
        public void MoveWorldObjectTo(Vector3i position, Quaternion rotation)
        {
            Position = new Vector3(position.X, position.Y, position.Z);
            Rotation = rotation;
            StandIn.Out.Show("world", "moved", $"{Name} {this} to {position}");
        }

        public override string ToString() => $"{Name?.Replace(" ", "")}-{ID}";
    }

    public partial class WorldObjectComponent
    {
        public WorldObject Parent { get; set; }
    }

    /// <summary>An object the physics engine moves: a vehicle.</summary>
    public partial class PhysicsWorldObject : WorldObject
    {
        public AuthComponent Auth { get; } = new();
        public WorldObjectItem CreatingItem => new(this);

        /// <summary>Hands the object to a physics controller (null: the server) while the condition holds.</summary>
        public void SetPhysicsController(object controller, Func<bool> condition) { }
    }

    /// <summary>The server's world objects, as a service.</summary>
    public partial interface IWorldObjectManager
    {
        IEnumerable<WorldObject> All { get; }
        IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius);
    }

    public partial class WorldObjectManager : IWorldObjectManager
    {
        public static ThreadSafeAction<WorldObject> WorldObjectRemovedEvent { get; } = new();

        /// <summary>Every object placed in the world.</summary>
        public static List<WorldObject> Objects => NetObjectManager.Default.All.OfType<WorldObject>().ToList();
        public IEnumerable<WorldObject> All => Objects;
        public IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius) => NetObjectManager.Default.GetObjectsWithin(center, radius).OfType<WorldObject>();

        /// <summary>The objects the user owns.</summary>
        public static IEnumerable<WorldObject> GetOwnedBy(User user) => Objects.Where(o => o.GetComponent<AuthComponent>()?.Owners?.ContainsUser(user) == true);

        /// <summary>Stand-in only: an object is placed in the world.</summary>
        public static void Add(WorldObject obj) => NetObjectManager.Default.Add(obj);
    }

    public partial class RubbleObject : INetObject
    {
        public RubbleObject(Vector3i position) { ID = NetObjectManager.NextId(); Position = position; }

        public int ID { get; }
        public Vector3i Position { get; }

        public void Destroy() => NetObjectManager.Default.Remove(this);
    }
}
