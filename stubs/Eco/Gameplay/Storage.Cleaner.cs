// Stand-in of the Eco server's storage component (Eco.Gameplay.Components.Storage): the inventory of a
// chest, stockpile or vehicle that players share.
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;

namespace Eco.Gameplay.Components.Storage
{
    public partial class PublicStorageComponent : WorldObjectComponent
    {
        public Inventory Inventory { get; } = new();
    }
}
