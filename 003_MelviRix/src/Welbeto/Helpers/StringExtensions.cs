namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Extension forms of <see cref="Textual"/>'s localization.
    /// </summary>
    public static partial class StringExtensions
    {
        public static string LocalizeStr(this string text) => Textual.LocalizeStr(text);

        public static string LocalizeFormat(this string text, params string[] selectors) => Textual.LocalizeFormat(text, selectors);
    }
}
