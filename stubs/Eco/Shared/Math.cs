// Stand-in of the Eco server's positions (Eco.Shared.Math): blocks, columns, plots and ranges of the world.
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
}
