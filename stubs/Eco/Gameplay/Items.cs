// Stand-in of the Eco server's items (Eco.Gameplay.Items): every item kind (the classes deriving from Item in this
// stand-in), foods, stacks of items in inventories, a player's toolbar, and placing an object's item.
using System.Numerics;
using Quaternion = Eco.Shared.Math.Quaternion;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Shared.Localization;
using Eco.Shared.Math;

namespace Eco.Gameplay.Items
{
    public abstract partial class Item
    {
        private static List<Item> all;

        /// <summary>One of each item kind, hidden ones included.</summary>
        public static IEnumerable<Item> AllItemsIncludingHidden => all ??= typeof(Item).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(Item)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .OrderBy(t => t.Name).Select(t => (Item)Activator.CreateInstance(t)).ToList();

        public Type Type => GetType();
        public string Name => GetType().Name;
        public virtual LocString DisplayName => new(Name);
        public virtual string Group => "Items";
        public virtual bool Hidden => false;
        public string MarkedUpName => $"<link>{DisplayName}</link>";
        public override string ToString() => GetType().Name;
    }

    public abstract partial class FoodItem : Item
    {
        public override string Group => "Food";
        public abstract float Calories { get; }
        /// <summary>Sum of the food's nutrients.</summary>
        public abstract float NutrientTotal { get; }
    }

    public partial class ItemStack
    {
        public Item Item { get; set; }
        public int Quantity { get; set; }
        public Inventory Parent { get; set; }
    }

    /// <summary>Stacks of items, and for a player the toolbar.</summary>
    public partial class Inventory
    {
        private readonly List<ItemStack> stacks = new();

        public IEnumerable<ItemStack> Stacks { get { lock (stacks) return stacks.ToList(); } }
        public Toolbar Toolbar { get; } = new();
        public bool IsEmpty => Stacks.All(s => s.Quantity <= 0);

        /// <summary>Empties the stack: its items are gone.</summary>
        public void ClearItemStack(ItemStack stack)
        {
            lock (stacks) stacks.Remove(stack);
            stack.Item = null;
            stack.Quantity = 0;
        }

        /// <summary>Stand-in only: puts a stack of <paramref name="quantity"/> items in the inventory.</summary>
        public void AddItems(Item item, int quantity)
        {
            lock (stacks) stacks.Add(new ItemStack { Item = item, Quantity = quantity, Parent = this });
        }

        public void Clear() { lock (stacks) stacks.Clear(); }
    }

    public partial class Toolbar
    {
        /// <summary>The item the player holds selected, or null.</summary>
        public Item SelectedItem { get; set; }
    }

    /// <summary>The item a world object was placed from.</summary>
    public partial class WorldObjectItem : Item
    {
        private readonly WorldObject worldObject;
        public WorldObjectItem(WorldObject worldObject) => this.worldObject = worldObject;
        public override LocString DisplayName => new(worldObject.Name);

        /// <summary>A place is taken when another world object stands on that block.</summary>
        public PlacementResult IsValidPlacement(Vector3 position, Quaternion rotation)
        {
            var other = WorldObjectManager.Objects.FirstOrDefault(o => o != worldObject && o.Position.XYZi().Equals(position.XYZi()));
            return new PlacementResult(other == null ? null : $"The place is taken by {other.Name}.");
        }
    }

    public partial class PlacementResult
    {
        private readonly string failure;
        public PlacementResult(string failure) => this.failure = failure;

        /// <summary>True when the placement failed; the user is told why.</summary>
        public bool NotifyIfFailed(User user)
        {
            if (failure != null && user != null) user.Player.ErrorLocStr(failure);
            return failure != null;
        }
    }
}
