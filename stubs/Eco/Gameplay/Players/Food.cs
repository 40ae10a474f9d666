// Stand-in of the Eco server's food and stomach (Eco.Gameplay.Players): calories, what was eaten, eating (which
// the server is told of), and each user's taste for foods with their favourite and worst food.
using Eco.Gameplay.Items;

namespace Eco.Gameplay.Players
{
    public partial class Stomach
    {
        public Stomach(User owner) => Owner = owner;

        public User Owner { get; }
        public float Calories { get; set; } = 3000;
        public List<StomachEntry> Contents { get; } = new();
        public TasteBuds TasteBuds { get; } = new();

        public void BurnCalories(float calories) => Calories = Math.Max(0, Calories - calories);
        public void ClearCalories(Player player) => Calories = 0;
        /// <summary>Recomputes the nutrients from the contents; nothing is kept of them here.</summary>
        public void RecalcAverageNutrients() { }

        /// <summary>Raised when a user has eaten a food item.</summary>
        public static event Action<User, FoodItem> OnEat;

        public void Eat(FoodItem food)
        {
            StandIn.Out.Show(Owner.Name, "eats", food.ToString());
            OnEat?.Invoke(Owner, food);
        }
    }

    /// <summary>A food in the stomach.</summary>
    public partial class StomachEntry
    {
        public FoodItem Food { get; set; }
    }

    public partial class TasteBuds
    {
        public TasteBuds()
        {
            var foods = Item.AllItemsIncludingHidden.OfType<FoodItem>().Where(f => f.Calories >= ItemTaste.MinCaloriesToBeFavOrWorst).ToList();
            Favorite = foods.First();
            Worst = foods.Last();
            FoodToTaste[Favorite.Type] = new ItemTaste { Preference = ItemTaste.TastePreference.Favorite };
            FoodToTaste[Worst.Type] = new ItemTaste { Preference = ItemTaste.TastePreference.Worst };
        }

        public FoodItem Favorite { get; private set; }
        public FoodItem Worst { get; private set; }
        public bool FavoriteDiscovered => FoodToTaste.TryGetValue(Favorite.Type, out var taste) && taste.Discovered;
        public bool WorstDiscovered => FoodToTaste.TryGetValue(Worst.Type, out var taste) && taste.Discovered;
        /// <summary>The user's taste for each food they have a taste for, by food type.</summary>
        public Dictionary<Type, ItemTaste> FoodToTaste { get; } = new();
    }

    public partial class ItemTaste
    {
        public enum TastePreference { Worst, Horrible, Bad, Ok, Good, Delicious, Favorite }

        public const float MinCaloriesToBeFavOrWorst = 300;
        public const float MinNutrientsToBeFavOrWorst = 15;

        public bool Discovered { get; set; }
        public TastePreference Preference { get; set; }

        /// <summary>A random taste between Horrible and Delicious.</summary>
        public static ItemTaste MakeRandomNonExtremeTaste(bool discovered)
            => new() { Discovered = discovered, Preference = (TastePreference)Random.Shared.Next((int)TastePreference.Horrible, (int)TastePreference.Favorite) };
    }
}
