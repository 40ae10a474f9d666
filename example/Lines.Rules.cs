// Lines of players acting in the world: each action goes the server's way, through the auth manager.
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Items;

namespace EcoServer
{
    public static partial class Lines
    {
        /// <summary>chop NAME: the player chops a tree.</summary>
        [Line("chop")]
        private static void Chop(string[] words) => ActionUtil.Perform(new ChopTree { Citizen = UserNamed(words[0]) });

        /// <summary>mine NAME: the player digs or mines a block.</summary>
        [Line("mine")]
        private static void Mine(string[] words) => ActionUtil.Perform(new DigOrMine { Citizen = UserNamed(words[0]) });

        /// <summary>claim NAME: the player claims a plot.</summary>
        [Line("claim")]
        private static void Claim(string[] words) => ActionUtil.Perform(new ClaimOrUnclaimProperty { Citizen = UserNamed(words[0]) });

        /// <summary>litter NAME: the player drops garbage.</summary>
        [Line("litter")]
        private static void Litter(string[] words) => ActionUtil.Perform(new DropOrPickupGarbage { Citizen = UserNamed(words[0]) });

        /// <summary>select NAME ITEM|none: the player selects an item in the toolbar (StarterCamp, Bread, ...).</summary>
        [Line("select")]
        private static void Select(string[] words)
        {
            UserNamed(words[0]).Inventory.Toolbar.SelectedItem = words[1].Equals("none", StringComparison.OrdinalIgnoreCase) ? null : NewItem<Item>(words[1]);
        }

        /// <summary>A new item of the type named NAME or NAMEItem.</summary>
        private static T NewItem<T>(string name) where T : Item
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && (t.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || t.Name.Equals(name + "Item", StringComparison.OrdinalIgnoreCase)));
            return type == null ? throw new ArgumentException($"no item named {name}") : (T)Activator.CreateInstance(type);
        }
    }
}
