// Stand-in of the Eco server's text links (Eco.Gameplay.Systems.TextLinks): a link shows its content; the
// player can hover over it (see Eco.StandIn.Hover). The link names the object as "Type:Name".
using Eco.Shared.Localization;

namespace Eco.Gameplay.Systems.TextLinks
{
    /// <summary>Something that can be shown as a link.</summary>
    public partial interface ILinkable
    {
        LocString UILinkContent();
    }

    public static partial class TextLinkExtensions
    {
        /// <summary>A link to the object, showing its content.</summary>
        public static LocString UILink(this ILinkable target) => target.UILink(target.UILinkContent());

        /// <summary>A link to the object, showing the given content.</summary>
        public static LocString UILink(this ILinkable target, LocString content) => new($"<link=\"{StandIn.Hover.LinkId(target)}\">{content}</link>");

        /// <summary>A link to the user, skill, object, type or place, as the game clients show it.</summary>
        public static string UILink(this object obj) => obj switch
        {
            ILinkable linkable => linkable.UILink(),
            Items.Item item => item.MarkedUpName,
            Type type => $"<link>{type.Name}</link>",
            System.Numerics.Vector3 v => $"<link>({v.X:0.#}, {v.Y:0.#}, {v.Z:0.#})</link>",
            _ => $"<link>{obj}</link>",
        };
    }
}
