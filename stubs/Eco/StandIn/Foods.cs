// Stand-in only: food items a player of the example can eat ("eat NAME Bread").
using Eco.Gameplay.Items;

namespace Eco.StandIn
{
    public partial class BreadItem : FoodItem { }

    public partial class BeansItem : FoodItem { }
}
