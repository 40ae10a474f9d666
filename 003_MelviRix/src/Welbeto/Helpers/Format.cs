namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Text layout for chat and info panels.
    /// </summary>
    public static partial class Format
    {
        /// <summary>Two columns: the name padded to its width, then the value padded to its width, then the extra text.</summary>
        public static string TextDisplayColumn(string name, int nameWidth, string value, int valueWidth, string extra = null)
            => name.PadRight(nameWidth) + (value ?? "").PadRight(valueWidth) + extra;
    }
}
