// Stand-in of the Eco server's players (Eco.Gameplay.Players): where a user stands, the settlements they are a
// citizen of, and their stomach, which tells the server what they eat.
using Eco.Core.Systems;
using Eco.Gameplay.Items;
using Eco.Gameplay.Settlements;
using Eco.Shared.Math;

namespace Eco.Gameplay.Players
{
    public partial class User
    {
        private Stomach stomach;

        /// <summary>Where the user stands: a new user appears at the stand-in's spawn point.</summary>
        public System.Numerics.Vector3 Position { get; set; } = new(10, 60, 10);
        public IEnumerable<Settlement> AllCitizenships => Registrars.Get<Settlement>().Where(s => s.Citizens.Contains(this));
        public Stomach Stomach => stomach ??= new Stomach(this);
    }

    public partial class Stomach
    {
        public Stomach(User owner) => Owner = owner;

        public User Owner { get; }

        /// <summary>Raised when a user has eaten a food item.</summary>
        public static event Action<User, FoodItem> OnEat;

        public void Eat(FoodItem food)
        {
            StandIn.Out.Show(Owner.Name, "eats", food.ToString());
            OnEat?.Invoke(Owner, food);
        }
    }
}
