/*
 * Holds a shared, localized RCON reply for a changed tag.
 */
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.ChatTags
{
    internal class RconConstants
    {
        internal static string tagChanged = Textual.LocalizeStr("Tag has been changed.");
    }
}
