// Stand-in of the Eco server's Eco.Gameplay.Utils: an entry that can be shown as a link.
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Utils
{
    public abstract partial class SimpleEntry : ILinkable
    {
        public abstract LocString UILinkContent();
    }
}
