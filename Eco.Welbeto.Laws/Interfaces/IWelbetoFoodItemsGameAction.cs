using System;

namespace Eco.Welbeto.Laws.Interfaces
{
    /// <summary>
    /// A game action about a food item.
    /// </summary>
    public interface IWelbetoFoodItemsGameAction
    {
        /// <summary>The type of the food item.</summary>
        Type FoodItem { get; set; }
    }
}
