// Stand-in only (no counterpart in the Eco server): sets up the plain world the Clean Server acts on. The
// world object manager is registered as a service, and a command argument naming a net object by its id
// ("7" or "#7", as the placing lines print it) stands for the object the player targets.
using System.Runtime.CompilerServices;
using System.Numerics;
using Eco.Gameplay.Objects;
using Eco.Shared.IoC;
using Eco.Shared.Networking;

namespace Eco.StandIn
{
    internal static partial class WorldSetup
    {
#pragma warning disable CA2255 // the stand-in is the server: it sets its services up once its assembly is loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Start()
        {
            ServiceHolder<IWorldObjectManager>.Obj ??= new WorldObjects();
            ChatCommands.Converters[typeof(INetObject)] = (_, text) => NetObjectManager.Default.All.FirstOrDefault(o => o.ID.ToString() == text.TrimStart('#'));
        }
    }

    /// <summary>The world objects among the objects of the world.</summary>
    public partial class WorldObjects : IWorldObjectManager
    {
        public IEnumerable<WorldObject> All => NetObjectManager.Default.All.OfType<WorldObject>();
        public IEnumerable<WorldObject> GetObjectsWithin(Vector2 center, float radius) => NetObjectManager.Default.GetObjectsWithin(center, radius).OfType<WorldObject>();
    }
}
