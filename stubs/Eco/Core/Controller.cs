// Stand-in of the Eco server's view controllers (Eco.Core.Controller). A changed property would be sent to the
// game clients; the stand-in reads properties when it shows them.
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
