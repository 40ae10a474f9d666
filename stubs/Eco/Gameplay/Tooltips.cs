// Stand-in of the Eco server's tooltips (Eco.Gameplay.Systems.NewTooltip) and text links
// (Eco.Gameplay.Systems.TextLinks): tooltip libraries are found by their attribute and asked when a player
// hovers over something (see Eco.StandIn.Hover).
using Eco.Core.Controller;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Systems.NewTooltip
{
    /// <summary>A titled part of a tooltip.</summary>
    public partial class TooltipSection
    {
        private readonly LocString title;
        private readonly LocString content;
        public TooltipSection(LocString title, LocString content) { this.title = title; this.content = content; }
        public static implicit operator LocString(TooltipSection section) => new($"{section.title}: {section.content}");
    }
}

namespace Eco.Gameplay.Systems.TextLinks
{
    public static partial class TextLinkExtensions
    {
        /// <summary>A link to the user, skill, object, type or place, as the game clients show it.</summary>
        public static string UILink(this object obj) => obj switch
        {
            Players.User user => $"<link>{user.Name}</link>",
            Items.Item item => item.MarkedUpName,
            Objects.WorldObject wo => wo.MarkedUpName,
            Type type => $"<link>{type.Name}</link>",
            System.Numerics.Vector3 v => $"<link>({v.X:0.#}, {v.Y:0.#}, {v.Z:0.#})</link>",
            _ => $"<link>{obj}</link>",
        };
    }
}
