// Stand-in of the Eco server's text links (Eco.Gameplay.Systems.TextLinks): the clickable name of a user or
// an object in a message, here its plain name.
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Systems.TextLinks
{
    public static partial class TextLinkExtensions
    {
        public static LocString UILink(this User user) => Localizer.NotLocalizedStr(user.Name);
        public static LocString UILink(this WorldObject obj) => Localizer.NotLocalizedStr(obj.ToString());
    }
}
