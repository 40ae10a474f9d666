// Stand-in of the Eco server's positions and rotations (Eco.Shared.Math): blocks, columns, plots and ranges of the
// world, a float position (where a player stands) as the block it lies in and seen from above, and rotations.
using System.Numerics;

namespace Eco.Shared.Math
{
    public partial struct Vector3i
    {
        public Vector3i(int x, int y, int z) { X = x; Y = y; Z = z; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public Vector2i XZ => new(X, Z);
        public override string ToString() => $"({X}, {Y}, {Z})";
        public static implicit operator Vector3i(Vector3 v) => new((int)MathF.Floor(v.X), (int)MathF.Floor(v.Y), (int)MathF.Floor(v.Z));
    }

    public partial struct Vector2i
    {
        public Vector2i(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        /// <summary>The plot that holds this column: plots are <see cref="PlotPos.Size"/> blocks wide.</summary>
        public PlotPos ToPlotPos() => new(X / PlotPos.Size, Y / PlotPos.Size);
    }

    public partial record struct PlotPos(int X, int Y)
    {
        public const int Size = 5;
    }

    /// <summary>The blocks from Min to Max, both included.</summary>
    public partial struct WorldRange
    {
        public Vector3i Min { get; set; }
        public Vector3i Max { get; set; }
        public IEnumerable<PlotPos> IntersectingPlotsExc()
        {
            var (from, to) = (Min.XZ.ToPlotPos(), Max.XZ.ToPlotPos());
            for (var x = from.X; x <= to.X; x++)
                for (var y = from.Y; y <= to.Y; y++) yield return new PlotPos(x, y);
        }
    }

    public static partial class Vector3Extensions
    {
        /// <summary>The block the position lies in.</summary>
        public static Vector3i XYZi(this Vector3 v) => v;

        /// <summary>The position seen from above: X and Z.</summary>
        public static Vector2 XZ(this Vector3 v) => new(v.X, v.Z);
    }

    /// <summary>A rotation about the vertical axis, in degrees.</summary>
    public partial struct Quaternion
    {
        public float Yaw { get; set; }
        /// <summary>The unit vector the rotation faces (yaw 0 faces +Z).</summary>
        public Vector3 Forward => new(MathF.Sin(Yaw * MathF.PI / 180), 0, MathF.Cos(Yaw * MathF.PI / 180));
        public override string ToString() => $"{Yaw:0.#}°";
    }
}
