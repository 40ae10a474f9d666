// Stand-in of the Eco server's items (Eco.Gameplay.Items): stacks of items and the inventories that hold them.
namespace Eco.Gameplay.Items
{
    public partial class ItemStack
    {
        public Item Item { get; set; }
        public int Quantity { get; set; }
        public Inventory Parent { get; set; }
    }

    public partial class Inventory
    {
        private readonly List<ItemStack> stacks = new();

        public IEnumerable<ItemStack> Stacks { get { lock (stacks) return stacks.ToList(); } }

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
    }
}
