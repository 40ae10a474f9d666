/*
 * Holds one static object, shared process-wide, for use as a lock.
 */
using Eco.Shared.Localization;
using Eco.Shared.Utils;

namespace Eco.Welbeto
{
    internal class Locks
    {
        public static readonly object threadConsoleWriterLocker = new();
    }
}
