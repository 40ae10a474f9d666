namespace Eco.Welbeto.Helpers
{
    public static partial class Format
    {
        /// <summary>The name, then <paramref name="ident"/> spaces, then the value.</summary>
        public static string TextColumnIdent(string name, int ident, string value) => name + new string(' ', ident) + value;
    }
}
