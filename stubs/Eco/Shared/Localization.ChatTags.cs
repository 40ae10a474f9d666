// Stand-in of the Eco server's Eco.Shared.Localization: the members Chat Tags calls.
using System.Globalization;
using System.Text;

namespace Eco.Shared.Localization
{
    public static partial class Localizer
    {
        /// <summary>A text shown as it is, not translated.</summary>
        public static LocString NotLocalized(FormattableString text) => new(text?.ToString(CultureInfo.InvariantCulture));
    }

    public static partial class LocStringExtensions
    {
        public static LocString ToStringLoc(this StringBuilder builder) => new(builder.ToString());
    }
}
