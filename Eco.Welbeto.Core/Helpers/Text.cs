using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Localization;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Matching typed names against lists of things.
    /// </summary>
    public static partial class Text
    {
        /// <summary>
        /// The entity whose name or display name is the typed one, else the one that starts with it, else the one
        /// that contains it (shortest name first); tells the caller and returns null when none matches.
        /// </summary>
        public static T ClosestMatchingEntity<T>(IChatClient chatClient, string name, List<T> entities, Func<T, string> getName, Func<T, LocString> getDisplayName) where T : class
        {
            // Surrounding spaces are ignored, so "  Bob " matches "Bob"; a null name does not
            // throw.
            name = name?.Trim() ?? "";
            // Both the name and the display name are tried; a null name is compared as empty text.
            bool Is(T e, Func<string, bool> test) => test(getName(e) ?? "") || test(getDisplayName(e).ToString());
            // An exact match beats a prefix, and a prefix beats a substring. Within a tier the
            // shortest name wins, so "ap" picks "Apple" over "Apricot Jam".
            var found = entities.FirstOrDefault(e => Is(e, n => n.Equals(name, StringComparison.OrdinalIgnoreCase)))
                ?? entities.Where(e => Is(e, n => n.StartsWith(name, StringComparison.OrdinalIgnoreCase))).OrderBy(e => getName(e)?.Length).FirstOrDefault()
                ?? entities.Where(e => Is(e, n => n.Contains(name, StringComparison.OrdinalIgnoreCase))).OrderBy(e => getName(e)?.Length).FirstOrDefault();
            // The caller is told here, so callers only need to stop on null.
            if (found == null) chatClient.ErrorLocStr(Textual.LocalizeFormat("Nothing named {0} was found.", name));
            return found;
        }
    }
}
