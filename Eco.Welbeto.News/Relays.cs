/*
 * Connects the news pop-up to player logins and, at startup, resets a stored display delay that is
 * out of range, logging which rule it broke and saving the default back to the JSON file.
 */
using System;
using System.Threading.Tasks;
using Eco.Gameplay.Players;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.News
{
    internal class Relays
    {
        public static void RegisterNewsListener()
        {
            try
            {
                UserManager.OnUserLoggedIn.Add(currentLoggingUser =>
                {
                    // Each login gets its own task because DisplayNews sleeps for the whole delay;
                    // running it inline would hold up the login callback.
                    Task.Run(() => { Logic.DisplayNews(currentLoggingUser); });
                });
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("Unable to register News Listener.".LocalizeStr(), ex.Message);
            }
        }

        public static void CheckConfigDisplayDelay()
        {
            if (NewsDirector.Config != null && !Helpers.NewsDisplayDelayCorrect(NewsDirector.Config))
            {
                if (NewsDirector.Config != null)
                {
                    // With MOTD loaded, a delay of 10 gets the MOTD-specific message, while a
                    // delay of 90, or any bad value without MOTD, gets the generic one; both
                    // branches end at 30 seconds.
                    if (Helpers.HasWelbetoMotd() && NewsDirector.Config.DisplayDelay < Config.defaultDelaySeconds)
                    {
                        Errors.ErrorConsole("You are using welbeto-MOTD module alongside welbeto-News, due to bug currently present in Eco, popup windows overwrite each other, for this reason, minimal display delay timer for welbeto-News has been set to 30 seconds.".LocalizeStr());
                        NewsDirector.Config.DisplayDelay = Config.defaultDelaySeconds;
                    }
                    else
                    {
                        string errorText = "News Display Delay setting is outside of allowed range, setting display to default 30 seconds.".LocalizeStr();
                        NewsDirector.Config.DisplayDelay = Config.defaultDelaySeconds;
                        Errors.ErrorConsole(errorText);
                    }
                }
                lock (NewsDirector.configSaveLock)
                {
                    // Saving under the shared lock writes the corrected delay to the file, so the
                    // next start does not warn again.
                    NewsDirector.Config.DisplayDelay = Config.defaultDelaySeconds;
                    NewsDirector.SaveConfig();
                }
            }
        }
    }
}
