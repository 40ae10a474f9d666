// Stand-in of the Eco server's world objects (Eco.Gameplay.Objects): the members Chat Tags calls.
using Eco.Core.Controller;
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Objects
{
    public partial class WorldObject : IController { }

    public static partial class WorldObjectManager
    {
        /// <summary>The objects the user owns; the stand-in's world has none.</summary>
        public static IEnumerable<WorldObject> GetOwnedBy(User user) => Enumerable.Empty<WorldObject>();
    }
}
