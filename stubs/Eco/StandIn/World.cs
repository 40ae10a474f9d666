// Stand-in only (no counterpart in the Eco server): placing vehicles (with their seat and storage) and stores in
// the world.
using System.Numerics;
using System.Runtime.CompilerServices;
using Eco.Core.Controller;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Mods.TechTree;
using Eco.Shared.IoC;

namespace Eco.StandIn
{
    public static partial class World
    {

        /// <summary>A vehicle owned by the user is placed; mounted or not, with items in its storage or not.</summary>
        public static PhysicsWorldObject PlaceVehicle(string name, User owner, Vector3 position, bool mounted, int items)
        {
            var vehicle = new PhysicsWorldObject { Name = name, Position = position };
            vehicle.Auth.Owners = owner;
            vehicle.Components.Add(new MountComponent { IsMounted = mounted });
            var storage = new PublicStorageComponent();
            if (items > 0) storage.Storage.AddItems(new LogItem(), items);
            vehicle.Components.Add(storage);
            WorldObjectManager.Add(vehicle);
            return vehicle;
        }

        /// <summary>A store owned by the user is placed, open or closed.</summary>
        public static StoreObject PlaceStore(string name, User owner, Vector3 position, bool enabled)
        {
            var store = new StoreObject { Owners = owner, Name = name, Position = position, Enabled = enabled };
            WorldObjectManager.Add(store);
            return store;
        }
    }
}
