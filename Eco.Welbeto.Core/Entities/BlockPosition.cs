using Eco.Shared.Math;
using Eco.World.Blocks;

namespace Eco.Welbeto.Entities
{
    /// <summary>
    /// A block found in the world and the position where it lies.
    /// </summary>
    public partial class BlockPosition
    {
        /// <summary>
        /// The key the block had in World.Blocks when it was found.
        /// </summary>
        public Vector3i Position { get; set; }
        /// <summary>
        /// The block as found. It is not refreshed if the world changes afterwards.
        /// </summary>
        public Block Block { get; set; }
    }
}
