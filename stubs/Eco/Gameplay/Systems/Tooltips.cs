// Stand-in of the Eco server's tooltips (Eco.Gameplay.Systems.NewTooltip): a [TooltipLibrary] class's methods
// make the parts of the tooltip of the object they extend; the stand-in makes a tooltip anew each time it is
// shown (see Eco.StandIn.Hover), so marking a part dirty has nothing to do.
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
}

namespace Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles
{
    /// <summary>A class whose static methods make tooltip parts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public partial class TooltipLibraryAttribute : Attribute { }
}
