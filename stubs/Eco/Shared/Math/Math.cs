// Stand-in of the Eco server's Eco.Shared.Math: rotations.
using System.Numerics;

namespace Eco.Shared.Math
{
    /// <summary>A rotation about the vertical axis, in degrees.</summary>
    public partial struct Quaternion
    {
        public float Yaw { get; set; }
        /// <summary>The unit vector the rotation faces (yaw 0 faces +Z).</summary>
        public Vector3 Forward => new(MathF.Sin(Yaw * MathF.PI / 180), 0, MathF.Cos(Yaw * MathF.PI / 180));
        public override string ToString() => $"{Yaw:0.#}°";
    }
}

namespace Eco.World
{
    public static partial class World
    {
        /// <summary>Distance between two points of the world.</summary>
        public static float WrappedDistance(Vector3 a, Vector3 b) => Vector3.Distance(a, b);
    }
}
