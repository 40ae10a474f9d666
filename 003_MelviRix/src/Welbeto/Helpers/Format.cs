namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Text layout for chat and info panels.
    /// </summary>
    public static partial class Format
    {
        /// <summary>Two columns: the name and that many tabs, the value and that many tabs, then the extra text.</summary>
        public static string TextDisplayColumn(string name, int nameTabs, string value, int valueTabs, string extra = null)
            => name + new string('\t', nameTabs) + value + new string('\t', valueTabs) + extra;
    }
}
