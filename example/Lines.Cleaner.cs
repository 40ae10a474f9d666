// The lines that place things in the world for the Clean Server: rubble, trees, tree debris, tailings and
// storages, and where a player stands.
using System.Globalization;
using System.Numerics;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Components.Auth;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Objects;
using Eco.Mods.Organisms;
using Eco.Mods.TechTree;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.StandIn;
using Eco.World.Blocks;

namespace EcoServer
{
    public static partial class Lines
    {
        private static Vector3 PositionOf(string[] words, int start) => new(
            float.Parse(words[start], CultureInfo.InvariantCulture),
            float.Parse(words[start + 1], CultureInfo.InvariantCulture),
            float.Parse(words[start + 2], CultureInfo.InvariantCulture));

        private static void Placed(INetObject obj, string what) => Out.Show("world", "placed", $"{what} #{obj.ID} at {obj.Position}");

        /// <summary>rubble X Y Z: mining rubble lies at the position.</summary>
        [Line("rubble")]
        private static void Rubble(string[] words)
        {
            var rubble = new RubbleObject(PositionOf(words, 0).XYZi());
            NetObjectManager.Default.Add(rubble);
            Placed(rubble, "rubble");
        }

        /// <summary>tree X Y Z [fallen [nostump] | stump]: a standing tree; a fallen one with its stump and 3 trunks
        /// (or its trunks without a stump); a lone stump.</summary>
        [Line("tree")]
        private static void Tree(string[] words)
        {
            var fallen = words.Contains("fallen") || words.Contains("stump");
            var stump = words.Contains("stump") || (words.Contains("fallen") && !words.Contains("nostump"));
            var tree = new TreeEntity(PositionOf(words, 0).XYZi(), fallen, stump, words.Contains("fallen") ? 3 : 0);
            NetObjectManager.Default.Add(tree);
            Placed(tree, !fallen ? "standing tree" : !words.Contains("fallen") ? "lone stump" : stump ? "fallen tree with stump" : "fallen tree without stump");
        }

        /// <summary>debris X Y Z: a tree debris block (branches) at the position.</summary>
        [Line("debris")]
        private static void Debris(string[] words) => PlaceBlock(new TreeDebris(), words);

        /// <summary>tailings X Y Z [wet]: a tailings block (or a wet one) on the ground at the position.</summary>
        [Line("tailings")]
        private static void Tailings(string[] words) => PlaceBlock(words.Contains("wet") ? new WetTailingsBlock() : new TailingsBlock(), words);

        private static void PlaceBlock(Block block, string[] words)
        {
            var position = PositionOf(words, 0).XYZi();
            Eco.World.World.SetBlock(position, block);
            Out.Show("world", "placed", $"{block} at {position}");
        }

        /// <summary>storage X Y Z [tailings N] [wet N] [owner NAME]: a storage holding tailings items.</summary>
        [Line("storage")]
        private static void Storage(string[] words)
        {
            int CountAfter(string word) => Array.IndexOf(words, word) is var i and >= 0 ? int.Parse(words[i + 1]) : 0;
            var owner = Array.IndexOf(words, "owner") is var o and >= 0 ? UserNamed(words[o + 1]) : null;
            var storage = new PublicStorageComponent();
            if (CountAfter("tailings") > 0) storage.Inventory.AddItems(new TailingsItem(), CountAfter("tailings"));
            if (CountAfter("wet") > 0) storage.Inventory.AddItems(new WetTailingsItem(), CountAfter("wet"));
            var chest = new WorldObject { Name = "Storage", Position = PositionOf(words, 0), Owners = (IAlias)owner ?? new AliasSet() };
            chest.Components.Add(storage);
            chest.Components.Add(new AuthComponent { Parent = chest, Owners = owner });
            NetObjectManager.Default.Add(chest);
            Placed(chest, "storage");
        }

        /// <summary>stand NAME X Y Z: the player stands at the position.</summary>
        [Line("stand")]
        private static void Stand(string[] words) => UserNamed(words[0]).Position = PositionOf(words, 1);
    }
}
