// Lines of settlements, citizens, eating and the world setting on laws.
using Eco.Core.Systems;
using Eco.Gameplay.Civics;
using Eco.Gameplay.Items;
using Eco.Gameplay.Settlements;
using Eco.Shared.Utils;

namespace EcoServer
{
    public static partial class Lines
    {
        /// <summary>eat NAME FOOD: the player eats a food item (Bread, Berries).</summary>
        [Line("eat")]
        private static void Eat(string[] words) => UserNamed(words[0]).Stomach.Eat(NewItem<FoodItem>(words[1]));

        /// <summary>settlement NAME: a settlement is founded.</summary>
        [Line("settlement")]
        private static void Settlement(string[] words) => Registrars.Add(new Settlement { Name = words[0] });

        /// <summary>citizen NAME SETTLEMENT: the player becomes a citizen of the settlement.</summary>
        [Line("citizen")]
        private static void Citizen(string[] words)
        {
            var settlement = Registrars.Get<Settlement>().FirstOrDefault(s => s.Name.Equals(words[1], StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException($"no settlement named {words[1]}");
            settlement.Citizens.Add(UserNamed(words[0]));
        }

        /// <summary>preventlogin yes|no: the world setting that lets laws prevent a login.</summary>
        [Line("preventlogin")]
        private static void PreventLogin(string[] words) => Singleton<CivicsPlugin>.Obj.Config.AllowLawsToPreventLoginOrPlay = words[0].Equals("yes", StringComparison.OrdinalIgnoreCase);
    }
}
