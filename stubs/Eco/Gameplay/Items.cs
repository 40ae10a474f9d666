// Stand-in of the Eco server's items (Eco.Gameplay.Items, Eco.Mods.TechTree): items, food, and a player's toolbar.
using Eco.Gameplay.Items;

namespace Eco.Gameplay.Items
{
    public partial class Item
    {
        public override string ToString() => GetType().Name;
    }

    public partial class FoodItem : Item { }

    /// <summary>A player's inventory: here only the toolbar.</summary>
    public partial class Inventory
    {
        public Toolbar Toolbar { get; } = new();
    }

    public partial class Toolbar
    {
        /// <summary>The item the player holds selected, or null.</summary>
        public Item SelectedItem { get; set; }
    }
}

namespace Eco.Mods.TechTree
{
    public partial class StarterCampItem : Item { }
}
