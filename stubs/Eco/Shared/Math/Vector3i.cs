// Stand-in of the Eco server's integer world positions (Eco.Shared.Math): a block's place, and the
// conversions of a float position that WelbetoToolbox calls.
using System.Numerics;

namespace Eco.Shared.Math
{
    public partial record struct Vector3i(int X, int Y, int Z)
    {
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public static partial class Vector3Extensions
    {
        /// <summary>The block the position lies in.</summary>
        public static Vector3i XYZi(this Vector3 v) => new((int)MathF.Floor(v.X), (int)MathF.Floor(v.Y), (int)MathF.Floor(v.Z));

        /// <summary>The position seen from above: X and Z.</summary>
        public static Vector2 XZ(this Vector3 v) => new(v.X, v.Z);
    }
}
