// Stand-in of the Eco server's world object components (Eco.Gameplay.Components, Eco.Gameplay.Components.Storage):
// the seats of a vehicle, and the inventory of a chest, stockpile or vehicle that players share.
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;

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
    public partial class PublicStorageComponent : WorldObjectComponent
    {
        public Inventory Inventory { get; } = new();
        public Inventory Storage => Inventory;
    }
}
