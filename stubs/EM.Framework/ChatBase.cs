// Replacement of the EM Framework mod's chat helpers (Eco.EM.Framework.ChatBase): a warning to a player.
using Eco.Gameplay.Players;

namespace Eco.EM.Framework.ChatBase
{
    public static partial class ChatBaseExtended
    {
        public static void CBWarning(string message, Player player, bool temporary) => StandIn.Out.Show(player.User.Name, "warning", message);
    }
}
