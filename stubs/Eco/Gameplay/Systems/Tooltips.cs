// Stand-in of the Eco server's tooltips (Eco.Gameplay.Systems.NewTooltip): [TooltipLibrary] methods make the titled
// parts of an object's tooltip, made anew each time it is shown (see Eco.StandIn.Hover), so dirty parts need nothing.
using Eco.Core.Controller;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Systems.NewTooltip
{
    public partial interface ITooltipSubscriptions
    {
        void MarkTooltipPartDirty(string part, Type type = null, IController instance = null, object user = null, bool allInstances = false);
    }

    public partial class TooltipSubscriptions : ITooltipSubscriptions
    {
        public void MarkTooltipPartDirty(string part, Type type = null, IController instance = null, object user = null, bool allInstances = false) { }
    }

    /// <summary>The tooltip part is made again when the property changes.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class TooltipAffectedByAttribute(Type type, string property) : Attribute
    {
        public Type Type { get; } = type;
        public string Property { get; } = property;
    }

    public static partial class TextLoc
    {
        public static LocString Size(int size, LocString text) => new($"<size={size}>{text}</size>");
    }

    /// <summary>A titled part of a tooltip.</summary>
    public partial class TooltipSection
    {
        private readonly LocString title;
        private readonly LocString content;
        public TooltipSection(LocString title, LocString content) { this.title = title; this.content = content; }
        public static implicit operator LocString(TooltipSection section) => new($"{section.title}: {section.content}");
    }
}

namespace Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles
{
    /// <summary>A class whose static methods make tooltip parts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public partial class TooltipLibraryAttribute : Attribute { }
}
