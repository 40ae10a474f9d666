/*
 * Chat commands under news: any user can view the current news, while Reviewer-level users can
 * change the window title, the on-login toggle and the delay, or reload both files. Each setter
 * changes the shared NewsDirector.Config while holding configSaveLock, writes it to disk and then
 * confirms the new value to the caller, so two setters never write the file at the same time.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.News
{
    [ChatCommandHandler]
    internal class NewsCommands
    {
        [ChatCommand("News", "WelbetoToolbox: Server News related commands.", ChatAuthorizationLevel.User)]
        public static void News() { }

        [ChatSubCommand("News", "Displays current server news.", "news-show", ChatAuthorizationLevel.User)]
        public static void NewsShow(User user)
        {
            // Reads the message already held in memory, so edits to the text file show up only
            // after news-reload.
            user.Player.OpenInfoPanel(NewsDirector.Config.WindowTitle, NewsDirector.NewsMessage, "log-show + user.Name");
        }

        [ChatSubCommand("News", "Set Server News window title.", "news-titleset", ChatAuthorizationLevel.Reviewer)]
        public static void NewsTitleSet(User user, string title)
        {
            lock (NewsDirector.configSaveLock)
            {
                NewsDirector.Config.WindowTitle = title;
                NewsDirector.SaveConfig();
                Chat.SendPlayerConfPropertySet(user, "News Window Title".LocalizeStr(), title);
            }
        }

        [ChatSubCommand("News", "Reload Server News message and settings from config files.", "news-reload", ChatAuthorizationLevel.Reviewer)]
        public static void NewsReload(User user)
        {
            // Keeps the current settings if the JSON cannot be read, but always rereads the text
            // file, which becomes an error notice if that read fails.
            NewsDirector.ReloadConfig();
            Chat.SendPlayerConf(user, "Server News settings have been reloaded from the files.".LocalizeStr());
            Log.LogMe("{0} has reloaded News settings from the config files.".LocalizeFormat(user.Name));   
        }

        [ChatSubCommand("News", "Enable or Disable on Login News window popup.", "news-onlogin", ChatAuthorizationLevel.Reviewer)]
        public static void NewsOnLogin(User user, bool trueFalse)
        {
            lock (NewsDirector.configSaveLock)
            {
                NewsDirector.Config.ShowOnLogin = trueFalse;
                NewsDirector.SaveConfig();
                Chat.SendPlayerConfPropertySet(user, "Show on Login".LocalizeStr(), trueFalse.ToString());
            }
        }

        [ChatSubCommand("News", "Set News on Login display delay.", "news-delay", ChatAuthorizationLevel.Reviewer)]
        public static void NewsDelay(User user, int seconds)
        {
            string command = "news-delay";

            // Uses the same bounds as Helpers.NewsDisplayDelayCorrect, so any value stored here
            // also passes the check at login; with MOTD present 20 is refused, without it 20 is
            // accepted, and 0 or 61 is refused either way.
            if (Helpers.HasWelbetoMotd())
            {
                if (seconds < Config.defaultDelaySeconds || seconds > Config.maxNewsDelaySeconds)
                {
                    string errorMessage = "When welbeto-News is used alongside welbeto-MOTD, delay must be between 30 and {0} seconds.".LocalizeFormat(Config.maxNewsDelaySeconds.ToString());
                    Errors.Error(user, command, null, null, errorMessage);
                    return;
                }
            }
            else
            {
                if (seconds <= 0 || seconds > Config.maxNewsDelaySeconds)
                {
                    string errorMessage = "Delay must be between 1 and {0} seconds.".LocalizeFormat(Config.maxNewsDelaySeconds.ToString());
                    Errors.Error(user, command, null, null, errorMessage);
                    return;
                }
            }

            lock (NewsDirector.configSaveLock)
            {
                // Only validated values reach this point, so the delay written to disk stays
                // within range.
                NewsDirector.Config.DisplayDelay = seconds;
                NewsDirector.SaveConfig();
                Chat.SendPlayerConfPropertySet(user, "News Display Delay".LocalizeStr(), seconds.ToString());
            }
        }
    }
}
