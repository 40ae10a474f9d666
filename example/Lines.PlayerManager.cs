// The lines of the Player Manager's world: users with IPs and ids, skills and talents, vehicles and stores,
// EM groups, and hovering over a user.
using System.Globalization;
using System.Net;
using System.Numerics;
using Eco.EM.Framework.Groups;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.StandIn;

namespace EcoServer
{
    public static partial class Lines
    {
        /// <summary>
        /// user NAME [admin] [ip=IP] [steam=ID] [slg=ID] [pos=X,Y,Z]: sets these for the user; a user not yet known
        /// joins with them and logs in.
        /// </summary>
        [Line("user")]
        private static void UserLine(string[] words)
        {
            var user = UserManager.FindUserByName(words[0]);
            var joins = user == null;
            user ??= new User(words[0], words.Contains("admin"));
            foreach (var option in words.Skip(1).Where(w => w.Contains('=')).Select(w => w.Split('=', 2)))
            {
                switch (option[0])
                {
                    case "ip": user.Client.IPAddress = IPAddress.Parse(option[1]); break;
                    case "steam": user.SteamId = option[1]; break;
                    case "slg": user.SlgId = option[1]; break;
                    case "pos": user.Position = PositionOf(option[1].Split(','), 0); break;
                    default: throw new ArgumentException($"unknown option {option[0]}");
                }
            }
            if (joins) UserManager.SetOnline(UserManager.AddUser(user), true);
        }

        /// <summary>learn NAME SKILL LEVEL: the user has the skill (display or type name) at the level.</summary>
        [Line("learn")]
        private static void Learn(string[] words)
        {
            var user = UserNamed(words[0]);
            var skill = Item.AllItemsIncludingHidden.OfType<Skill>().FirstOrDefault(s => s.Name.Equals(words[1], StringComparison.OrdinalIgnoreCase) || s.DisplayName.ToString().Equals(words[1], StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"no skill named {words[1]}");
            user.Skillset.LearnSkill(skill.Type);
            user.Skillset.GetSkill(skill.Type).ForceSetLevel(user, int.Parse(words[2]));
        }

        /// <summary>talent NAME TALENT: the user picks the talent (type name).</summary>
        [Line("talent")]
        private static void TalentLine(string[] words)
        {
            var talent = TalentManager.TypeToTalent.Keys.FirstOrDefault(t => t.Name.Equals(words[1], StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException($"no talent named {words[1]}");
            UserNamed(words[0]).Talentset.Talents.Add(talent);
        }

        /// <summary>taste NAME FOOD [PREFERENCE] [discovered]: the user's taste for the food (name without spaces), found out or not.</summary>
        [Line("taste")]
        private static void Taste(string[] words)
        {
            var food = Item.AllItemsIncludingHidden.OfType<FoodItem>().FirstOrDefault(f => f.Name.Equals(words[1], StringComparison.OrdinalIgnoreCase) || f.DisplayName.ToString().Replace(" ", "").Equals(words[1], StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"no food named {words[1]}");
            var tastes = UserNamed(words[0]).Stomach.TasteBuds.FoodToTaste;
            var preference = words.Skip(2).Where(w => Enum.TryParse<ItemTaste.TastePreference>(w, true, out _)).Select(w => Enum.Parse<ItemTaste.TastePreference>(w, true)).FirstOrDefault(tastes.TryGetValue(food.Type, out var old) ? old.Preference : ItemTaste.TastePreference.Ok);
            tastes[food.Type] = new ItemTaste { Preference = preference, Discovered = words.Contains("discovered") };
        }

        /// <summary>vehicle OWNER NAME X Y Z [mounted] [loaded]: a vehicle of the owner is placed; its id is printed.</summary>
        [Line("vehicle")]
        private static void Vehicle(string[] words)
        {
            var vehicle = World.PlaceVehicle(words[1], UserNamed(words[0]), PositionOf(words, 2), words.Contains("mounted"), words.Contains("loaded") ? 10 : 0);
            Out.Show("world", "placed", $"{vehicle.Name} {vehicle} of {words[0]} at {vehicle.Position}");
        }

        /// <summary>store OWNER NAME X Y Z [closed]: a store of the owner is placed, open unless closed.</summary>
        [Line("store")]
        private static void Store(string[] words)
        {
            var store = World.PlaceStore(words[1], UserNamed(words[0]), PositionOf(words, 2), !words.Contains("closed"));
            Out.Show("world", "placed", $"{store.Name} {store} of {words[0]} at {store.Position}");
        }
    }
}
