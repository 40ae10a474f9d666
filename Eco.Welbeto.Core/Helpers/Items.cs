using Eco.Gameplay.Players;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Look-ups of items kept in world objects.
    /// </summary>
    public static partial class Items
    {
        /// <summary>The stacks of <typeparamref name="T"/> in the storages of the objects.</summary>
        public static HashSet<ItemStack> GetItemStacksFromObjects<T>(HashSet<WorldObject> worldObjects) where T : Item
            => worldObjects.SelectMany(o => GetItemStacksFromObject<T>(o)).ToHashSet();

        /// <summary>The stacks of <typeparamref name="T"/> in the object's storage.</summary>
        public static HashSet<ItemStack> GetItemStacksFromObject<T>(WorldObject worldObject) where T : Item
        {
            // Null objects and objects without a public storage give an empty set rather than an
            // error.
            var storage = worldObject?.GetComponent<PublicStorageComponent>();
            if (storage == null) return new HashSet<ItemStack>();
            // Empty stacks are left out. The type test "is T" also matches items of types derived
            // from T.
            return storage.Inventory.Stacks.Where(s => s.Item is T && s.Quantity > 0).ToHashSet();
        }

        /// <summary>True when the food may be a favourite or worst food: enough calories and nutrients, not hidden.</summary>
        public static bool CheckViableFoodPreference(FoodItem food)
            => !food.Hidden && food.Calories >= ItemTaste.MinCaloriesToBeFavOrWorst && food.NutrientTotal >= ItemTaste.MinNutrientsToBeFavOrWorst;
    }
}
