/*
 * Shows a yes/no confirmation popup on one user's client over RPC, localizing the message first,
 * and awaits the boolean the client sends back.
 */
using Eco.Gameplay.Players;
using Eco.Shared.Localization;
using Eco.Shared.Networking;

namespace Eco.Welbeto.Helpers
{
    public class Awaitable
    {
        public static async Task<bool> ConfirmBoxAsync(User targetUser, FormattableString msg)
        {
            return await targetUser.Client.RPCAsync<bool>("PopupConfirmBox", targetUser.Client, Localizer.Do(msg));
        }
    }
}
