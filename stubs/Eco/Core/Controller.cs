// Stand-in of the Eco server's view controllers (Eco.Core.Controller) and registrars (Eco.Core.Systems).
// A changed property would be sent to the game clients; the stand-in reads properties when it shows them.
namespace Eco.Core.Controller
{
    /// <summary>An object whose properties the game clients watch.</summary>
    public partial interface IController { }

    public static partial class ControllerExtensions
    {
        /// <summary>Tells the clients that the property changed; nothing is cached here, so nothing to do.</summary>
        public static void Changed(this IController controller, string propertyName) { }
    }
}

namespace Eco.Core.Systems
{
    public static partial class Registrars
    {
        /// <summary>Every registered object of the type; the stand-in's world registers none.</summary>
        public static IEnumerable<T> All<T>() => Enumerable.Empty<T>();
    }
}

namespace Eco.Core.PropertyHandling
{
    // The server's property handling namespace: WelbetoToolbox imports it and calls nothing in it.
    internal static partial class Namespace { }
}
