using Eco.Shared.Math;
using Eco.Welbeto.Entities;
using Eco.World.Blocks;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Look-ups of blocks in the world.
    /// </summary>
    public static partial class Blocks
    {
        /// <summary>The blocks of type <typeparamref name="T"/> within <paramref name="radius"/> of the center.</summary>
        public static HashSet<BlockPosition> GetBlockPositions<T>(int radius, Vector3i center) where T : Block
            => GetBlockPositions(radius, center).Where(b => b.Block is T).ToHashSet();

        /// <summary>Every block within <paramref name="radius"/> of the center.</summary>
        public static HashSet<BlockPosition> GetBlockPositions(int radius, Vector3i center)
        {
            // Scans every block in the world. Distance is Euclidean and inclusive: with radius 2
            // around (0,0,0), (1,1,1) at about 1.73 is in and (2,1,0) at about 2.24 is out. A
            // negative radius gives an empty set.
            return Eco.World.World.Blocks
                .Where(b => System.Numerics.Vector3.Distance(new(b.Key.X, b.Key.Y, b.Key.Z), new(center.X, center.Y, center.Z)) <= radius)
                .Select(b => new BlockPosition { Position = b.Key, Block = b.Value })
                .ToHashSet();
        }
    }
}
