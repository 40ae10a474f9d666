// Stand-in of the Eco server's shared texts (Eco.Shared.Localization.SharedLocs) and named things (Eco.Shared.SharedTypes).
using Eco.Shared.Localization;

namespace Eco.Shared.Localization
{
    public static partial class SharedLocs
    {
        public static LocString Unauthorized => new("You are not authorized to do that.");
    }
}

namespace Eco.Shared.SharedTypes
{
    public interface INamed
    {
        string MarkedUpName { get; }
    }
}
