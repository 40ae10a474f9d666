/*
 * Checks the News module by running Server scripts. Some assert on console output, others on
 * ServerNews.json and NewsMessage.txt under the config folder, both written with defaults on first
 * start. Settings commands change, save and reload those files. A broken file stays as written
 * while the loaded settings keep working. The reload tests use a Start session so files can be
 * edited while the server runs.
 */
using Xunit;

namespace Welbeto.Tests.News
{
    public class NewsTests
    {
        /// <summary>
        /// Joins Ann as an admin, which the settings commands below need.
        /// </summary>
        private const string Admin = "join Ann admin";

        [Fact]
        public void FirstStartWritesDefaultsAndPlayerSeesNewsAfterDelay()
        {
            using var server = new Server();
            // A 1 second delay lets the login panel appear within the 3 second wait.
            var output = server.Run(Admin, "say Ann /news-delay 1", "join Bob", "wait 3");
            Assert.True(File.Exists(server.ConfigPath("ServerNews.json")));
            Assert.Contains("Welcome to the server!", File.ReadAllText(server.ConfigPath("NewsMessage.txt")));
            Assert.Contains("[Bob] info panel \"<color=#add8e6><i>MyServer</i>™</color> <color=yellow>Server News</color>\": Welcome to the server!", output);
        }

        [Fact]
        public void NoNewsOnLoginWhenSwitchedOff()
        {
            using var server = new Server();
            // The switch is saved to ServerNews.json, and no panel follows Bob's login.
            var output = server.Run(Admin, "say Ann /news-delay 1", "say Ann /news-onlogin false", "join Bob", "wait 3");
            Assert.Contains("Show on Login has been set to False.", output);
            Assert.Contains("\"ShowOnLogin\": false", File.ReadAllText(server.ConfigPath("ServerNews.json")));
            Assert.DoesNotContain("[Bob] info panel", output);
        }

        [Fact]
        public void NewsShowForAnyPlayer()
        {
            using var server = new Server();
            // No admin joins here: showing the news works for a plain player.
            var output = server.Run("join Bob", "say Bob /news news-show");
            Assert.Contains("[Bob] info panel", output);
        }

        [Fact]
        public void SettingsChangeSaveAndConfirm()
        {
            using var server = new Server();
            var output = server.Run(Admin, "say Ann /news-titleset Daily News", "say Ann /news-delay 45");
            Assert.Contains("[Ann] chat: <color=#50C878>[WelbetoToolbox]: </color>News Window Title has been set to Daily News.", output);
            var saved = File.ReadAllText(server.ConfigPath("ServerNews.json"));
            Assert.Contains("\"WindowTitle\": \"Daily News\"", saved);
            Assert.Contains("\"DisplayDelay\": 45", saved);
        }

        [Fact]
        public void DelayOutOfRangeIsRefusedAndKept()
        {
            using var server = new Server();
            var output = server.Run(Admin, "say Ann /news-delay 61");
            Assert.Contains("[Ann] error: Command /news-delay failed:", output);
            // The refused value is not saved, so the file keeps the default of 30.
            Assert.Contains("\"DisplayDelay\": 30", File.ReadAllText(server.ConfigPath("ServerNews.json")));
        }

        [Fact]
        public void PlainPlayerIsRefusedSettings()
        {
            using var server = new Server();
            var output = server.Run("join Bob", "say Bob /news-titleset Mine");
            Assert.Contains("[Bob] error: You are not authorized to use /news-titleset", output);
        }

        [Fact]
        public void ReloadTakesEditedFiles()
        {
            using var server = new Server();
            using var session = server.Start();
            session.TypeAndWait(Admin);
            File.WriteAllText(server.ConfigPath("NewsMessage.txt"), "Fresh news");
            var path = server.ConfigPath("ServerNews.json");
            // The delay drops to 1 so Bob's panel appears within the wait. The panel must then
            // show the edited message, which proves the reload read both files.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"DisplayDelay\": 30", "\"DisplayDelay\": 1"));
            session.Type("say Ann /news-reload", "join Bob", "wait 3");
            var output = session.End();
            Assert.Contains("Server News settings have been reloaded from the files.", output);
            Assert.Contains("[Bob] info panel \"<color=#add8e6><i>MyServer</i>™</color> <color=yellow>Server News</color>\": Fresh news", output);
            Assert.Contains("has reloaded News settings", File.ReadAllText(Path.Combine(server.Dir, "Logs", "WelbetoToolbox.log")));
        }

        [Fact]
        public void UnreadableConfigIsKeptAtStartAndReload()
        {
            using var server = new Server();
            // This first run creates the default files, which are then overwritten with broken
            // JSON.
            server.Run();
            var path = server.ConfigPath("ServerNews.json");
            const string broken = "{ \"WindowTitle\": \"Mine\" ";
            File.WriteAllText(path, broken);
            using var session = server.Start();
            session.TypeAndWait(Admin, "say Ann /news-show");
            // The broken file survives the start, and /news-show falls back to the default title.
            Assert.Equal(broken, File.ReadAllText(path));
            session.TypeAndWait("say Ann /news-titleset Daily News");
            // Titleset saved a valid file, so it is broken again before the reload. The failed
            // reload keeps the Daily News title already in memory.
            File.WriteAllText(path, broken);
            session.Type("say Ann /news-reload", "say Ann /news-show");
            var output = session.End();
            Assert.Contains("Unable to load ServerNews.json.", output);
            Assert.Contains("[Ann] info panel \"<color=#add8e6><i>MyServer</i>™</color> <color=yellow>Server News</color>\": Welcome to the server!", output);
            Assert.Contains("[Ann] info panel \"Daily News\": Welcome to the server!", output);
        }

        [Fact]
        public void OutOfRangeDelayInConfigIsCorrectedAtStart()
        {
            using var server = new Server();
            server.Run();
            var path = server.ConfigPath("ServerNews.json");
            // The second start replaces the out-of-range 500 with 30 and writes that back to the
            // file.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"DisplayDelay\": 30", "\"DisplayDelay\": 500"));
            var output = server.Run();
            Assert.Contains("News Display Delay setting is outside of allowed range, setting display to default 30 seconds.", output);
            Assert.Contains("\"DisplayDelay\": 30", File.ReadAllText(path));
        }
    }
}
