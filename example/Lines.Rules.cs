// Lines of players acting in the world: each action goes the server's way, through the auth manager.
using Eco.Gameplay.GameActions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Property;
using Eco.Shared.Math;
using Eco.Shared.Networking;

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

        /// <summary>claim NAME: the player claims the plot where they stand for their deed, if allowed.</summary>
        [Line("claim")]
        private static void Claim(string[] words)
        {
            var user = UserNamed(words[0]);
            if (ActionUtil.Perform(new ClaimOrUnclaimProperty { Citizen = user, ActionLocation = user.Position.XYZi() }))
                PropertyManager.Claim(user.Position.XYZi().XZ.ToPlotPos(), user);
        }

        /// <summary>use NAME ID: the player uses the world object with that id (a storage).</summary>
        [Line("use")]
        private static void Use(string[] words)
        {
            var id = int.Parse(words[1].TrimStart('#'));
            var obj = NetObjectManager.Default.GetNetObjectsOfType<WorldObject>().FirstOrDefault(o => o.ID == id) ?? throw new ArgumentException($"no object #{id}");
            ActionUtil.Perform(new UseWorldObject { Citizen = UserNamed(words[0]), WorldObject = obj });
        }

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
