using Eco.Gameplay.Items;
using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    public static partial class Items
    {
        /// <summary>True when the food may be a favourite or worst food: enough calories and nutrients, not hidden.</summary>
        public static bool CheckViableFoodPreference(FoodItem food)
            => !food.Hidden && food.Calories >= ItemTaste.MinCaloriesToBeFavOrWorst && food.NutrientTotal >= ItemTaste.MinNutrientsToBeFavOrWorst;
    }
}
