// Stand-in of the Eco server's Eco.Shared.Items: access levels, and what a player interacts with.
using Eco.Shared.Math;

namespace Eco.Shared.Items
{
    /// <summary>Access levels, from none to full.</summary>
    public enum AccessType { None, CitizenAccess, OwnerAccess, FullAccess }

    /// <summary>What a player points at: an object, or a block.</summary>
    public partial struct InteractionTarget
    {
        public object NetObj { get; set; }
        public bool IsBlock => BlockPosition.HasValue;
        public Vector3i? BlockPosition { get; set; }
    }
}
