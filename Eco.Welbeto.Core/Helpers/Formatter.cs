using Eco.Gameplay.Players;

namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Texts for game values.
    /// </summary>
    public static partial class Formatter
    {
        /// <summary>The taste preference as players read it.</summary>
        public static string DescribeTaste(ItemTaste.TastePreference preference) => Textual.LocalizeStr(preference.ToString());
    }
}
