// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects): things placed in the world, with components.
using Eco.Core.Controller;
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Players;
using Eco.Shared.Math;
using Eco.Shared.SharedTypes;
using Eco.Shared.Utils;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject : INamed, IController
    {
        public string Name { get; set; }
        public Vector3i Position { get; set; }
        public List<WorldObjectComponent> Components { get; } = new();
        public string MarkedUpName => Name;

        public bool TryGetComponent<T>(out T component) where T : WorldObjectComponent
        {
            component = Components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public PlotPos PlotPos() => Position.XZ.ToPlotPos();

        /// <summary>Whether the object lets anyone do the action whatever the owners say: not by default.</summary>
        public virtual LazyResult ShouldOverrideAuth(GameAction action) => LazyResult.FailedNoMessage;
    }

    public partial class WorldObjectComponent
    {
        public WorldObject Parent { get; set; }
    }

    public static partial class WorldObjectManager
    {
        /// <summary>The objects the user owns; the stand-in's world has none.</summary>
        public static IEnumerable<WorldObject> GetOwnedBy(User user) => Enumerable.Empty<WorldObject>();
    }
}
