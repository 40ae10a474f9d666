/*
 * Cooldown entry for the vehicle command, handled through the IWelbetoTickable interface under the
 * mod id 'nidplayermanager'.
 */
using Eco.Core.Serialization;
using Newtonsoft.Json;

namespace Eco.Welbeto.PlayerManager.Entities
{
    public class CarCooldown : Eco.Welbeto.Interfaces.IWelbetoTickable
    {
        public bool IsActive { get; set; } = true;

        public string Title { get; set; }

        public string ModId { get; set; } = "nidplayermanager";

        public bool IsInitialized { get; set; }

        public float TimeLeft { get; set; }

        public void Initializer()
        {
            // The configured minutes are converted to milliseconds, so 5 minutes gives 300000.
            // Triggerer ends the cooldown by zeroing TimeLeft and clearing IsActive, and Ticker
            // does nothing.
            TimeLeft = PlayerManagerDirector.Config.UserVehicleCommandCooldownMinutes * 60000f;
        }

        public void Ticker()
        {
        }

        public void Triggerer()
        {
            TimeLeft = 0;
            IsActive = false;
        }
    }
}
