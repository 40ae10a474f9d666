// Stand-in of the Eco server's tailings (Eco.Mods.TechTree): the blocks left by smelting, dry and wet, and
// the same as items in storages.
using Eco.Gameplay.Items;
using Eco.World.Blocks;

namespace Eco.Mods.TechTree
{
    public partial class TailingsBlock : Block { }
    public partial class WetTailingsBlock : Block { }
    public partial class TailingsItem : Item { }
    public partial class WetTailingsItem : Item { }
}
