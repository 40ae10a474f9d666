/*
 * Admin and player chat commands for the rules module, all registered as subcommands of
 * welbetoRules. Admin commands change fields on the shared RulesDirector.RulesConfig object in
 * memory first. They then persist it with RulesDirector.SaveConfig while holding
 * RulesDirector.configSaveLock. Player commands show the loaded texts (rules, confirmation, deny,
 * notification) in panels or popups, after per-user token replacement. rules-accept is the one
 * path that writes the acceptance list: it checks state and password, awaits a confirmation
 * dialog, then adds the user's member entry and commits that storage under the same lock.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;
using Textual = Eco.Welbeto.Helpers.Textual;
using Player = Eco.Welbeto.Helpers.Player;

namespace Eco.Welbeto.Rules
{
    /// <summary>
    /// Each public static method below is a chat command; every subcommand names welbetoRules as
    /// its parent, and the last attribute argument sets the authorization level needed to run it.
    /// </summary>
    [ChatCommandHandler]
    internal class Commands
    {
        /// <summary>
        /// Parent command only: its body is empty, so invoking it alone does nothing beyond what
        /// the command system does for a parent.
        /// </summary>
        [ChatCommand("welbetoRules", "WelbetoToolbox: Rules related commands.")]
        public static void WelbetoRules() { }

        [ChatSubCommand("welbetoRules", "Enables or disables " + Config.moduleName + " module.", "rules-enable", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesEnable(User user, bool enable)
        {
            // The lock spans the assignment, the save and the chat confirmation, so this write
            // cannot interleave with the other commands that save under configSaveLock.
            lock (RulesDirector.configSaveLock)
            {
                RulesDirector.RulesConfig.RulesEnabled = enable;
                try
                {
                    RulesDirector.SaveConfig();
                    Chat.SendPlayerConfModuleStatus(user, Config.moduleName, enable);
                }
                catch (Exception ex)
                {
                    Eco.Welbeto.Errors.ErrorUnableModule(user, "rules-enable", enable, Config.moduleName, ex);
                }
            }
        }

        /// <summary>
        /// Reloads from disk rather than saving: the config object is replaced first, then each
        /// entry of Config.textualResourcesList is reloaded in list order.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Reloads settings and text files of " + Config.moduleName + " module.", "rules-reload", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesReload(User user)
        {
            string commandName = "rules-reload";
            try
            {
                // If LoadConfig throws, the assignment never happens and the current config stays;
                // if a later text load throws, the new config is already in place and the
                // remaining texts are not reloaded.
                RulesDirector.RulesConfig = RulesDirector.LoadConfig();
                Config.textualResourcesList.ForEach(x =>
                {
                    RulesDirector.LoadAssignTextuals(x);
                });

                Chat.SendPlayerConf(user, Textual.LocalizeFormat("{0} config has been reloaded from file.", Config.moduleName));
                Log.LogMe(Textual.LocalizeFormat("{0} has reloaded {1} config from the file.", user.Name, Config.moduleName));
            }
            catch (Exception ex)
            {
                Eco.Welbeto.Errors.Error(user, commandName, Textual.LocalizeStr("Unable to load data."), ex.Message);
            };
        }

        /// <summary>
        /// Despite sharing the WelbetoRulesReload name, this overload is rules-prevent: it sets one
        /// of the four Prevent flags by action name and then saves.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Sets prevented action for " + Config.moduleName + " module.", "rules-prevent", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesReload(User user, string preventedAction, bool enabled)
        {
            string commandName = "rules-prevent";
            // Removes every whitespace character, so input such as "Chop ping" becomes "Chopping"
            // before matching.
            preventedAction = Regex.Replace(preventedAction, @"\s", "");

            // Names are matched against Config.blockablesStrings ignoring case; an unknown name
            // reports an error and returns before any flag is touched or saved.
            if (!Config.blockablesStrings.Any(a => a.Equals(preventedAction, StringComparison.OrdinalIgnoreCase)))
            {
                Eco.Welbeto.Errors.Error(user, commandName, Textual.LocalizeFormat("Unable to find {0}. Make sure you typed the action name correctly.", preventedAction));
                return;
            }

            // These are separate ifs rather than else-ifs; because the four names differ, at most
            // one branch runs for a given input.
            if (preventedAction.Equals("chopping", StringComparison.OrdinalIgnoreCase))
            {
                RulesDirector.RulesConfig.PreventChopping = enabled;
                Chat.SendPlayerConfProperty(user, Textual.LocalizeStr("Prevent Chopping"), enabled);
            }
            if (preventedAction.Equals("mining", StringComparison.OrdinalIgnoreCase))
            {
                RulesDirector.RulesConfig.PreventMining = enabled;
                Chat.SendPlayerConfProperty(user, Textual.LocalizeStr("Prevent Mining"), enabled);
            }
            if (preventedAction.Equals("littering", StringComparison.OrdinalIgnoreCase))
            {
                RulesDirector.RulesConfig.PreventLittering = enabled;
                Chat.SendPlayerConfProperty(user, Textual.LocalizeStr("Prevent Littering"), enabled);
            }
            if (preventedAction.Equals("claiming", StringComparison.OrdinalIgnoreCase))
            {
                RulesDirector.RulesConfig.PreventClaiming = enabled;
                Chat.SendPlayerConfProperty(user, Textual.LocalizeStr("Prevent Claiming"), enabled);
            }

            // The config is saved whichever flag changed; a flag set in memory above is persisted
            // only here.
            lock (RulesDirector.configSaveLock)
            {
                RulesDirector.SaveConfig();
            }
        }


        /// <summary>
        /// Stores the password exactly as typed; rules-accept compares it ignoring case, so "Oak"
        /// set here also accepts "oak".
        /// </summary>
        [ChatSubCommand("welbetoRules", "Sets password phrase for Rules acceptance.", "rules-password", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesPass(User user, string password)
        {
            string commandName = "rules-password";
            RulesDirector.RulesConfig.Password = password;
            try
            {
                lock (RulesDirector.configSaveLock)
                {
                    RulesDirector.SaveConfig();
                    Chat.SendPlayerConfPropertySet(user, "Password", password);
                }
            }
            catch
            {
                Eco.Welbeto.Errors.ErrorSavingData(user, commandName);
            };
        }

        /// <summary>
        /// Controls whether rules-accept checks a password at all; with it false, a supplied
        /// password is ignored.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Changes the password requirement for Rules acceptance.", "rules-requirepass", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesPassEnabled(User user, bool enabled)
        {
            string commandName = "rules-requirepass";
            RulesDirector.RulesConfig.PasswordEnabled = enabled;
            try
            {
                lock (RulesDirector.configSaveLock)
                {
                    RulesDirector.SaveConfig();
                    Chat.SendPlayerConfProperty(user, "PasswordEnabled", enabled);
                }
            }
            catch
            {
                Eco.Welbeto.Errors.ErrorSavingData(user, commandName);
            };
        }

        /// <summary>
        /// Lists every user the acceptance list does not contain, sorted by name, in an info panel;
        /// if the requester is offline and such users exist, nothing is shown.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Shows users who haven't acceptted the rules yet", "rules-not", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesShowNot(User user)
        {
            // The first pass only decides between the panel and the all-accepted message; the
            // second pass below builds the sorted list.
            if (UserManager.Users.ToList().Any(u => !Helpers.HasAcceptedRules(u)))
            {
                var usersNotAccepted = UserManager.Users.Where(u => !Helpers.HasAcceptedRules(u)).OrderBy(x => x.Name).ToList();
                // string.Join on User objects uses each user's ToString for the displayed text.
                string displayUsers = string.Join(",<br> ", usersNotAccepted);
                string displayTxt = Textual.LocalizeFormat("{0}Users who {1}haven't{2} accepted server rules yet:{3}{4} {5}",
                    "<size=24>", "<color=red>", "</color>", "<br>", "</size>", displayUsers);

                if (Player.IsOnline(user))
                    user.Player.OpenInfoPanel(Textual.LocalizeStr("Server Rules Module"), displayTxt, "nidtoolbox" + user.Name);
            }
            else
            {
                Chat.SendPlayerConf(user, "All players on this server have accepted the rules.");
            }
        }

        /// <summary>
        /// Builds a two-column settings table, one row per config property, and opens it in an info
        /// panel keyed by the user's name.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Shows current configuration of the module.", "rules-showconfig", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesShowConfig(User user)
        {
            var config = RulesDirector.RulesConfig;
            StringBuilder displayTxt = new StringBuilder();
            string headerTxt =
                Format.TextDisplayColumn(
                    "<size=24>" + "<u>" + "Setting name" + "</u>" + "</size>", 5, "<size=24>" +
                    "<u>" + "Status" + "</u>" + "</size>", 1, null);

            // Labels come from nameof, so each label is the property identifier, for example
            // "RulesEnabled", passed through localization; renaming a property changes its label.
            string rulesEnabled = Textual.LocalizeStr(nameof(Config.RulesEnabled));
            string informEveryone = Textual.LocalizeStr(nameof(Config.InformEveryone));
            string preventClaiming = Textual.LocalizeStr(nameof(Config.PreventClaiming));
            string preventChopping = Textual.LocalizeStr(nameof(Config.PreventChopping));
            string preventMining = Textual.LocalizeStr(nameof(Config.PreventMining));
            string preventLittering = Textual.LocalizeStr(nameof(Config.PreventLittering));
            string allowStarterCamp = Textual.LocalizeStr(nameof(Config.AllowStarterCamp));
            string rulesWindowTitle = Textual.LocalizeStr(nameof(Config.RulesWindowTitle));
            string passwordEnabled = Textual.LocalizeStr(nameof(Config.PasswordEnabled));
            string password = Textual.LocalizeStr(nameof(Config.Password));
            string viaFile = Textual.LocalizeStr("viewable only inside the file.");

            displayTxt.AppendLine(headerTxt);
            displayTxt.AppendLine();
            displayTxt.AppendLine(Format.TextDisplayColumn(rulesEnabled, 5, "<color=green>" + config.RulesEnabled + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(informEveryone, 4, "<color=green>" + config.InformEveryone + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(preventClaiming, 4, "<color=green>" + config.PreventClaiming + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(preventChopping, 4, "<color=green>" + config.PreventChopping + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(preventMining, 5, "<color=green>" + config.PreventMining + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(preventLittering, 4, "<color=green>" + config.PreventLittering + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(allowStarterCamp, 4, "<color=green>" + config.AllowStarterCamp + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(rulesWindowTitle, 4, "<color=green>" + config.RulesWindowTitle + "</color>", 1, null));
            displayTxt.AppendLine(Format.TextDisplayColumn(passwordEnabled, 4, "<color=green>" + config.PasswordEnabled + "</color>", 1, null));
            // The password row shows a fixed note instead of the stored value.
            displayTxt.AppendLine(Format.TextDisplayColumn(password, 6, "<i>" + viaFile + "</i>", 1, null));

            user.Player.OpenInfoPanel("Settings", displayTxt.ToString(), "welbeto-rules-settings" + user.Name);
        }

        /// <summary>
        /// Open to ordinary users: tokens in the loaded rules text are replaced for this user, and
        /// the panel uses the configured window title.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Displays current Rules.", "rules-show", ChatAuthorizationLevel.User)]
        public static void WelbetoRulesShow(User user)
        {
            string text = TokenReplacer.ReplaceTokens(RulesDirector.RulesText, user);
            user.Player.OpenInfoPanel(
                   RulesDirector.RulesConfig.RulesWindowTitle,
                   text,
                   "rules-show" + user.Name);
        }

        /// <summary>
        /// Sends the confirmation popup without waiting for an answer, so nothing is recorded;
        /// FormattableStringFactory fills {0} in ConfirmMessage with the user's name, so "Welcome
        /// {0}" becomes "Welcome X" for user X.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Triggers confirm button for testing.", "rules-showbutton", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesShowButton(User user)
        {
            Helpers.ConfirmBoxStatic(user, FormattableStringFactory.Create(RulesDirector.ConfirmMessage, user.Name));
        }

        /// <summary>
        /// Order of checks: module disabled, already accepted, then password, and only after those
        /// the awaited confirmation dialog; each early exit returns before any dialog appears.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Shows rules acceptance form.", "rules-accept", ChatAuthorizationLevel.User)]
        public static async Task WelbetoRulesAccept(User user, string password = null)
        {
            string commandName = "rules-accept";
            if (!RulesDirector.RulesConfig.RulesEnabled)
            {
                Chat.SendPlayerConf(user, "Accepting rules is not required on this server.");
                return;
            }

            // Both result messages are built up front; failed is shown only after a wrong password
            // and succeeded only after a confirmed acceptance.
            string failed = Textual.LocalizeFormat(
                    "{0}Acceptance failed!{1}{2}{3}In order to {4}accept{5} te rules, you need to provide {6}password{7}. {8}It is {9}hidden{10} whithin text at {11}/rules-show{12}.{13}To invoke acceptance dialog, use command: {14}{15}{16}/rules-accept hiddenPass{17}",
                    "<color=red>", "</color>", "<br>", "<br>",
                    "<color=yellow>", "</color>",
                    "<color=yellow>", "</color>",
                    "<br>",
                    "<color=#99ccff>", "</color>",
                    "<color=yellow>", "</color>",
                    "<br>", "<br>", "<br>", "<color=yellow>", "</color>"
                    );

            string succeeded = Textual.LocalizeFormat(
                    "{0}Acceptance succeeded!{1} {2}{3}You can now enjoy unrestricted server access.",
                    "<color=yellow>", "</color>",
                    "<br>", "<br>"
                    );

            var text = RulesDirector.ConfirmMessage;
            // This acceptance check is a snapshot taken before the dialog is awaited; the list is
            // checked again under the lock once the user confirms.
            bool accepted = Helpers.HasAcceptedRules(user);
            bool passwordRequired = RulesDirector.RulesConfig.PasswordEnabled;

            if (accepted)
            {
                Chat.SendPlayerConf(user, "You have already accepted server rules.");
                string logString = Textual.LocalizeFormat("User {0} has already accepted server rules before.", user.Name);
                Log.LogMe(logString);
                return;
            }

            if (passwordRequired)
            {
                // An omitted password is turned into an empty string before the comparison.
                if (password == null)
                {
                    password = string.Empty;
                }

                // The comparison ignores case; on a mismatch the user gets the chat error plus,
                // when online, an OK box with the failure text, and no dialog opens.
                if (!RulesDirector.RulesConfig.Password.Equals(password, StringComparison.OrdinalIgnoreCase))
                {
                    Eco.Welbeto.Errors.Error(user, commandName, Textual.LocalizeStr("Wrong or empty password."));
                    if (Player.IsOnline(user))
                        user.Player.OkBox(Textual.Localize(failed));
                    return;
                }
            }
            else
            {
                // Without a password requirement, a supplied password is ignored after a notice.
                if (password != null)
                    Chat.SendPlayerConf(user, "Password not required on this server, omitting.");
            }

            // If the user is offline, no dialog is shown and the command ends without recording
            // anything.
            if (Player.IsOnline(user))
            {
                // Execution resumes only when the player answers, so other commands, including
                // another rules-accept from the same user, can run in the meantime.
                bool confirmed = await Awaitable.ConfirmBoxAsync(user, FormattableStringFactory.Create(text, user.Name));
                if (confirmed)
                {
                    lock (RulesDirector.configSaveLock)
                    {
                        // Second check under the lock: if another call already added this user
                        // while the dialog was open, it returns here, so the member is not added
                        // twice and no success message is sent.
                        if (Helpers.HasAcceptedRules(user))
                            return;
                        // The member is added and the storage committed inside one lock, so no
                        // other save under configSaveLock runs between the two steps.
                        RulesDirector.UsersAccepted.ListMembers.Add(Player.CreateMember(user));
                        RulesDirector.CommitAcceptanceStorage(RulesDirector.UsersAccepted);
                    }
                    // Checked again because the player may have left while the dialog was open.
                    if (Player.IsOnline(user))
                        Chat.SendWarning(user, succeeded);

                    if (RulesDirector.RulesConfig.InformEveryone)
                    {
                        string infoMsgForOtherUsers = Textual.LocalizeFormat(
                            "{0} has accepted server rules.",
                            user.UILink());
                        // The broadcast skips null entries and the accepting user, who already got
                        // the success message.
                        foreach (var u in UserManager.OnlineUsers)
                        {
                            if (u != null && u != user)
                                Chat.SendPlayerConf(u, infoMsgForOtherUsers);
                        }
                    }

                    string consoleMessage = Textual.LocalizeFormat(
                        "{0} has accepted server rules",
                        user.Name);
                    Log.LogMe(consoleMessage);

                } else {
                    // Declining stores nothing, so the user can run rules-accept again later; the
                    // refusal goes to the console through Textual.WriteLine rather than Log.LogMe.
                    Chat.SendPlayerConf(user, "Rules have been rejected. You can try accept again, when you are ready.");
                    string denyMessage = Textual.LocalizeFormat(
                        "{0} has rejected server rules for now.",
                        user.Name
                        );
                    Textual.WriteLine(denyMessage);
                }
            }
        }

        /// <summary>
        /// rules-show uses this title for its panel.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Sets new title for Rules pop-up window.", "rules-WindowTitle", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesWindowTitle(User user, string windowTitle)
        {
            string commandName = "rules-WindowTitle";
            RulesDirector.RulesConfig.RulesWindowTitle = windowTitle;
            try
            {
                lock (RulesDirector.configSaveLock)
                {
                    RulesDirector.SaveConfig();
                    Chat.SendPlayerConfPropertySet(user, "WindowTitle", windowTitle);
                }
            }
            catch
            {
                Eco.Welbeto.Errors.ErrorSavingData(user, commandName);
            };
        }

        /// <summary>
        /// Shows the loaded deny text to the caller as an error; any exception is reported to the
        /// console as the requester being offline.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Triggers action deny message for testing.", "rules-testDeny", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesTestDeny(User user)
        {
            try
            {
                user.Player.Error(Textual.Localize(RulesDirector.RulesDeny));
            }
            catch (Exception)
            {
                Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("Requesting user no longer online."));
            }
        }

        /// <summary>
        /// Sends the notification text after token replacement for this user; any exception is
        /// reported to the console as the requester being offline.
        /// </summary>
        [ChatSubCommand("welbetoRules", "Triggers rules notification for testing.", "rules-testNotify", ChatAuthorizationLevel.Admin)]
        public static void WelbetoRulesTestNotify(User user)
        {
            try
            {
                Chat.SendPlayerConf(true, user, TokenReplacer.ReplaceTokens(RulesDirector.RulesNotification, user));
            }
            catch (Exception)
            {
                Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("Requesting user no longer online."));
            }
        }

    }
}
