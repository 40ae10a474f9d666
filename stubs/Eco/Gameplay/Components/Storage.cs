// Stand-in of the Eco server's storage component (Eco.Gameplay.Components.Storage): the inventory of a
// chest, stockpile or vehicle that players share.
using Eco.Gameplay.Items;

namespace Eco.Gameplay.Components.Storage
{
    public partial class PublicStorageComponent
    {
        public Inventory Inventory { get; } = new();
    }
}
