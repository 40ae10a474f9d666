// Stand-in of the Eco server's positions (Eco.Shared.Math): a float position (where a player stands) as the
// block it lies in, and seen from above.
using System.Numerics;

namespace Eco.Shared.Math
{
    public partial struct Vector3i
    {
        public static implicit operator Vector3i(Vector3 v) => new((int)MathF.Floor(v.X), (int)MathF.Floor(v.Y), (int)MathF.Floor(v.Z));
    }

    public static partial class Vector3Extensions
    {
        /// <summary>The block the position lies in.</summary>
        public static Vector3i XYZi(this Vector3 v) => v;

        /// <summary>The position seen from above: X and Z.</summary>
        public static Vector2 XZ(this Vector3 v) => new(v.X, v.Z);
    }
}
