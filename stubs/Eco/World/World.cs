// Stand-in of the Eco server's world of blocks (Eco.World, Eco.World.Blocks): the blocks placed in the
// world, kept by position in memory (every other position is empty), and distances in the world.
using System.Numerics;
using Eco.Shared.Math;
using Eco.World.Blocks;

namespace Eco.World
{
    public static partial class World
    {
        private static readonly Dictionary<Vector3i, Block> blocks = new();

        /// <summary>Every block placed in the world, with its position.</summary>
        public static IEnumerable<KeyValuePair<Vector3i, Block>> Blocks { get { lock (blocks) return blocks.ToList(); } }

        public static Block GetBlock(Vector3i position) { lock (blocks) return blocks.GetValueOrDefault(position); }

        /// <summary>Stand-in only: places the block at the position.</summary>
        public static void SetBlock(Vector3i position, Block block) { lock (blocks) blocks[position] = block; }

        /// <summary>Empties the position.</summary>
        public static void DeleteBlock(Vector3i position, bool force = false) { lock (blocks) blocks.Remove(position); }

        /// <summary>Distance between two points of the world.</summary>
        public static float WrappedDistance(Vector3 a, Vector3 b) => Vector3.Distance(a, b);
    }
}

namespace Eco.World.Blocks
{
    public abstract partial class Block
    {
        public bool Is<T>() => this is T;
        public override string ToString() => GetType().Name;
    }

    /// <summary>Branches left on the ground where a tree was cut.</summary>
    public partial class TreeDebris : Block { }
}
