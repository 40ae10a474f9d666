/*
 * Shows the news panel to a user who has just logged in, after the configured delay, provided news
 * on login is enabled and the user is still online when the wait ends.
 */
using System;
using System.Threading;
using Eco.Gameplay.Players;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.News
{
    internal class Logic
    {
        public static void DisplayNews(User currentLoggingUser)
        {
            if (NewsDirector.Config == null || !NewsDirector.Config.ShowOnLogin)
                return;

            // An out-of-range delay is replaced by the default in memory only; the change is not
            // saved here.
            if (!Helpers.NewsDisplayDelayCorrect(NewsDirector.Config))
                NewsDirector.Config.DisplayDelay = Config.defaultDelaySeconds;

            // convert seconds to miliseconds
            float msc = NewsDirector.Config.DisplayDelay * 1000;
            // count miliseconds
            while (msc > 0)
            {
                // Waits in one-second steps, so a delay of 30 gives 30000 ms and 30 sleeps; this
                // runs on its own task for each login, so the waiting holds up no other player.
                msc -= 1000;
                // wait for 1 second
                Thread.Sleep(1000);
            }

            if (currentLoggingUser != null && currentLoggingUser.Player != null && Eco.Welbeto.Helpers.Player.IsOnline(currentLoggingUser))
            {
                try
                {
                    currentLoggingUser.Player.OpenInfoPanel(NewsDirector.Config.WindowTitle, NewsDirector.NewsMessage, "news");
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsole("Unable to send Server News pop-up.", null, ex.Message);
                }
            }
        }
    }
}
