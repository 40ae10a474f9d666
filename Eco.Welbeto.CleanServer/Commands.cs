/*
 * Admin chat commands that find and remove world debris on an Eco server: mining rubble, branch
 * blocks, fallen trees and stumps, and tailings both as loose blocks and as items in storage.
 * Other commands change the automatic-cleaner settings. Each handler asks Player.CallerRCON who
 * called and sends either tagged chat messages to the in-game user or plain text to the RCON
 * client. Lookups go through Getters, Blocks and Items, and removal goes through Cleaners, with
 * the slower scans run on Task.Run. Settings commands change CleanServerDirector.Config while
 * holding Config.saveLock, save through Configs.SaveConfig and then ask Assigners to set up or
 * clear the timer and scheduled cleaner tasks.
 */
using System.Threading.Tasks;
using Eco.Core.Plugins;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils.Threading;
using Eco.EM.Framework.ChatBase;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Components;
using Eco.Gameplay.Components.Storage;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Pipes.Gases;
using Eco.Gameplay.Pipes.Liquids;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.Messaging.Chat.Notifications;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Mods.Organisms;
using Eco.Mods.TechTree;
using Eco.Welbeto.CleanServer.Entities;
using Eco.Welbeto.CleanServer.Helpers;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Shared;
using Eco.Shared.IoC;
using Eco.Shared.Localization;
using Eco.Simulation.World;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Services;
using Eco.Shared.Utils;
using Eco.Shared.View;
using Eco.Simulation.Time;
using Eco.World;
using Eco.World.Blocks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using Player = Eco.Welbeto.Helpers.Player;


namespace Eco.Welbeto.CleanServer
{
    /// <summary>
    /// Registers the static methods below as chat commands. Every sub-command names "CleanServer"
    /// as its parent, so players call them as sub-commands of the empty handler declared first.
    /// </summary>
    [ChatCommandHandler]
    internal class Commands
    {
        /// <summary>
        /// Parent command with an empty body. It exists only so the ChatSubCommand entries that
        /// name "CleanServer" have a command to attach to.
        /// </summary>
        [ChatCommand("CleanServer", "WelbetoToolbox: CleanServer module related commands.")]
        public static void CleanServer() { }

        #region debrisReport
        /// <summary>
        /// In-game callers get two wait messages, and the report then runs on a pool thread without
        /// being awaited, so the chat handler returns at once. RCON callers get the report built
        /// synchronously on the calling thread before the command returns.
        /// </summary>
        [ChatSubCommand("CleanServer", "Generates report on mining rubble, stumpsand tree debris numbers on the server.", "debris-report",ChatAuthorizationLevel.Admin)]

        public static void DebrisReport(IChatClient chatClient)
        {
            // The sub-command name is passed through so the report code can label its output or
            // errors with it.
            var cmd = "debris-report";

            if (!Player.CallerRCON(chatClient))
            {

                // The user is looked up by the chat client's name only in the in-game branch,
                // because the RCON branch never sends to a User.
                User user = PlayerUtils.GetUser(chatClient.Name);
                Chat.SendPlayerConf(user, "Generating report, please wait.");
                Chat.SendPlayerConf(user, "This may take a moment if done first time after the server start.");

                Task.Run(() =>    
                {           
                    Display.GenerateDebrisReport(chatClient , cmd);
                });
            } else
            {
                Display.GenerateDebrisReport(chatClient, cmd);
            }

        }

        #endregion

        #region ClearRubble
        /// <summary>
        /// The rubble scan runs on the calling thread, and only the destruction step is moved to a
        /// pool thread and awaited. A failing scan ends the command with an error and destroys
        /// nothing.
        /// </summary>
        [ChatSubCommand("CleanServer", "Removes mining rubble accumulated on the server.", "clear-rubble",ChatAuthorizationLevel.Admin)]

        public static async Task ClearRubble(IChatClient chatClient)
        {
            var cmd = "clear-rubble";
            // The caller is resolved before the RCON check, so for an RCON client this lookup can
            // produce a user that is never used.
            User caller = PlayerUtils.GetUser(chatClient.Name);
            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(caller, "Checking mining rubble objects, please wait...");

            }

            // Starts as null so the count check further down also covers a getter that returns
            // null instead of throwing.
            HashSet<RubbleObject> toDestroy  = null;
            // Any exception from the scan is caught and reported, so a failed lookup never reaches
            // the destroy step.
            try
            {
                toDestroy = Getters.GetMiningRubble();
            }
            catch (Exception)
            {
                var msg = Textual.LocalizeStr("Unable to obtain mining rubble");
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(caller, cmd, msg);
                }
                else
                {
                    Errors.SendRCONError(chatClient, cmd, msg);
                }
                return;
            }

            // A null set and an empty set both fall through to the "nothing to destroy" message.
            if (toDestroy != null && toDestroy.Count > 0)
            {
                int count = 0;
                // Cleaners receives the chat client too, so it can report progress or problems to
                // that caller while it destroys the set. The awaited result is the number of
                // objects it destroyed.
                count = await Task.Run(() => Cleaners.DestroyRubbleObjects(toDestroy, chatClient));

                var conf = Textual.LocalizeFormat("Destroyed {0}{1}{2} rubble items.",
                            "<color=yellow>", count.ToString(), "</color>");
                // Only in-game callers get the destroyed count. When rubble was found, an RCON
                // caller gets no summary from this method.
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(caller, conf);
                }
            }
            else
            {
                var msg = "There are currently no mining rubble items to destroy.";
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(caller, msg);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, msg);
                }
            }


        }
        #endregion

        #region ClearTreeDebris
        /// <summary>
        /// Runs entirely on the calling thread. The debris positions are fetched only to decide
        /// whether any exist, and the destroy step is then called without them.
        /// </summary>
        [ChatSubCommand("CleanServer", "Removes tree debris - fallen branches.", "clear-treeDebris", ChatAuthorizationLevel.Admin)]

        public static void ClearTreeDebris(IChatClient chatClient)
        {

            HashSet<BlockPosition> toDestroy = Getters.GetTreeDebrisBlocks();
            // A null or empty set means nothing to clear.
            bool haveToDestroy = toDestroy != null && toDestroy.Count > 0;

            User user = PlayerUtils.GetUser(chatClient.Name);

            // The "checking" notice goes only to in-game callers and is sent after the scan has
            // already finished.
            var conf = "Checking tree debris objects, please wait...";

            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(user, conf);
            }

            if (haveToDestroy)
            {
                // Takes no arguments, so it does its own debris lookup, and the count it returns
                // is what gets reported, not toDestroy.Count.
                int count = Cleaners.DestroyTreeDebris();

                if (!Player.CallerRCON(chatClient))
                {
                    // In-game text wraps the count in a yellow colour tag, while RCON gets the
                    // same sentence without tags.
                    conf = Textual.LocalizeFormat("Destroyed {0}{1}{2} tree debris items.",
                   "<color=yellow>", count.ToString(), "</color>");
                    Chat.SendPlayerConf(user, conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, Textual.LocalizeFormat("Destroyed {0} tree debris items.", count.ToString()));
                }
            }
            else
            {
                var msg = Textual.LocalizeStr("There are currently no tree debris (branches) to remove.");
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(user, msg);
                } else
                {
                    Chat.SendRCONMsg(chatClient, msg);
                }
            }

        }
        #endregion

        #region ClearFallenTrees
        /// <summary>
        /// Removes fallen trees in three groups: trunks with no stump, stumps left on their own,
        /// and stumps that still carry a trunk. With removeStumps false, stumps stay and only
        /// trunks are removed. The Getters checks are queried again at each step, so they see the
        /// world after the previous group has been destroyed.
        /// </summary>
        [ChatSubCommand("CleanServer", "Removes fallen trees.", "clear-fallenTrees", ChatAuthorizationLevel.Admin)]

        public static void ClearFallenTrees(IChatClient chatClient, bool removeStumps = false)
        {
            //adjust the output chat message - if tree stumps were preserved
            var conf = "Destroyed {0}{1}{2} {3}fallen trees{4} .";
            // The chat format takes five arguments: the count wrapped in yellow, and "fallen
            // trees" wrapped in green through {3} and {4}. The RCON format takes only the count.
            var confRcon = "Destroyed {0} fallen trees.";

            var user = PlayerUtils.GetUser(chatClient.Name);

            var checking = Textual.LocalizeStr("Checking tree debris objects, please wait...");

            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(user, checking);
            }

            // Gate for the whole removal; when false, only the "nothing to remove" message is
            // sent.
            if (Getters.HasEligibleFallenTrees())
            {
                // Three separate counters, summed only for the final message.
                int stumpsOnly = 0;
                int stumpsWithTrunks = 0;
                int trunks = 0;

                // Trees without a stump are destroyed whole whatever removeStumps says, and their
                // count seeds trunks.
                if (Getters.HasAnyNoStump())
                {
                    HashSet<TreeEntity> treeEntities = Getters.GetFallenTreeNoStump();
                    trunks = Cleaners.DestroyTreeEntity(treeEntities);
                }

                if (Getters.HasAnyStumpWithTrunks() || Getters.HasAnyStumpOnly())
                {
                    // With removeStumps true, each stump group is destroyed as whole tree
                    // entities, and the trunks-only step below is skipped.
                    if (removeStumps)
                    {
                        if (Getters.HasAnyStumpOnly())
                        {
                            HashSet<TreeEntity> treeNoTrunk = Getters.GetTreeStumpsOnly();
                            stumpsOnly = Cleaners.DestroyTreeEntity(treeNoTrunk);
                        }

                        if (Getters.HasAnyStumpWithTrunks())
                        {
                            HashSet<TreeEntity> treeWithTrunks = Getters.GetTreeStumpsWithTrunks();
                            stumpsWithTrunks = Cleaners.DestroyTreeEntity(treeWithTrunks);
                        }
                    }
                    else
                    {
                        // When only bare stumps remain, the warning is sent and the method returns
                        // with no summary if this run removed no stump-less trunks. Example: 0
                        // trunks removed earlier gives warning only, while 4 removed earlier gives
                        // warning then a summary of 4.
                        if (!Getters.AnyTrunksRemain())
                        {
                            var warn = Textual.LocalizeStr("There are no more fallen trees trunks remaning, only stumps.");
                            if (!Player.CallerRCON(chatClient))
                            {
                                ChatBaseExtended.CBWarning(warn, user.Player, false);
                                if (trunks == 0) return;
                            }
                            else
                            {
                                Chat.SendRCONMsg(chatClient, warn);
                                if (trunks == 0) return;
                            }

                        }

                        // This clears only the trunk part of stumps that still hold one, leaving
                        // the stump, and adds that count to the trunk total.
                        HashSet<TreeEntity> treeTrunksWithStumps = Getters.GetTreeStumpsWithTrunks();
                        trunks += Cleaners.DestroyFallenTreeTrunks(treeTrunksWithStumps);
                    }

                }

                // Example: 3 stump-less trees, 0 stumps and 2 trunks cut from stumps gives a total
                // of 5, shown in yellow.
                conf = Textual.LocalizeFormat(conf, "<color=yellow>", (trunks + stumpsOnly + stumpsWithTrunks).ToString(), "</color>", "<color=green>", "</color>");

                confRcon = Textual.LocalizeFormat(confRcon, (trunks + stumpsOnly + stumpsWithTrunks).ToString());

                // The preserved-stumps note is added to both message variants whenever stumps were
                // kept.
                if (!removeStumps)
                {
                    var msg = Textual.LocalizeStr("Stumps preserved.");
                    conf += " " + msg;
                    confRcon += " " + msg;
                }

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(user, conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, confRcon);
                }

            } else
            {
                var msg = Textual.LocalizeStr("There are currently no fallen trees or tree stumps to remove.");
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(user, msg);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, msg);
                }
            }
        }
        #endregion

        #region ClearAlldebris
        /// <summary>
        /// Runs the three cleaners in a fixed order, each sending its own messages: rubble is
        /// awaited first, then branch debris and fallen trees run synchronously. removeStumps is
        /// forced to true, so stumps are removed as well.
        /// </summary>
        [ChatSubCommand("CleanServer", "Removes all - fallen trees, stumps, branches and mining rubble.", "clear-alldebris", ChatAuthorizationLevel.Admin)]

        public static async Task ClearAllDebris(IChatClient chatClient)
        {
            await ClearRubble(chatClient);
            ClearTreeDebris(chatClient);
            ClearFallenTrees(chatClient, true);
        }
        #endregion

        #region ClearPeriodic
        /// <summary>
        /// Turns the periodic timer cleaner on or off and saves the setting.
        /// </summary>
        [ChatSubCommand("CleanServer", "Enables or disables periodic server clean.", "clear-periodic", ChatAuthorizationLevel.Admin)]
        public static void ClearPeriodic(IChatClient chatClient, bool enable)
        {

            User user = PlayerUtils.GetUser(chatClient.Name);

            // The lock keeps the config change, the save and the task re-assignment together, so
            // two settings commands cannot interleave their writes and saves.
            lock (Config.saveLock)
            {
                // The flag is saved first, and the timer task is then set up or cleared to match
                // the saved value.
                CleanServerDirector.Config.CleanPeriodically = enable;
                Configs.SaveConfig();

                if (enable) Assigners.AssignCleanerTimerTask();
                if (!enable) Assigners.ClearCleanerTimerTasks();

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConfProperty(user, nameof(Config.CleanPeriodically), enable);
                }
                else
                {
                    // RCON callers get a fixed confirmation constant, while in-game callers get
                    // the property name and its new value.
                    Chat.SendRCONMsg(chatClient, RconConstants.settingChanged);
                }
            }
        }
        #endregion

        #region ClearScheduled
        /// <summary>
        /// Same flow as clear-periodic, but for tasks that run at the listed clock times.
        /// </summary>
        [ChatSubCommand("CleanServer", "Enables or disabled specific hours clean.", "clear-scheduled", ChatAuthorizationLevel.Admin)]
        public static void ClearScheduled(IChatClient chatClient, bool enable)
        {

            User user = PlayerUtils.GetUser(chatClient.Name);

            lock (Config.saveLock)
            {
                CleanServerDirector.Config.CleanAtScheduledTime = enable;
                Configs.SaveConfig();

                // Assigning with enable true sets up one scheduled task per configured time;
                // disabling clears them, and the list of times is kept in the config.
                if (enable) Assigners.AssignCleanerScheduledTasks();
                if (!enable) Assigners.ClearCleanerScheduledTasks();

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConfProperty(user, nameof(Config.CleanAtScheduledTime), enable);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, RconConstants.settingChanged);
                }
            }
        }
        #endregion

        #region ClearConfig
        /// <summary>
        /// Chat arguments bind by position, so the first two are tree debris and then mining
        /// rubble, even though the fields are assigned in a different order below. The cleaners do
        /// not run here; only the eight flags that automatic cleaning reads are saved.
        /// </summary>
        [ChatSubCommand("CleanServer", "Select what should be removed by automatic cleaners - if enabled.", "clear-config", ChatAuthorizationLevel.Admin)]

        public static void ClearConfig(IChatClient chatClient, bool clearTreeDebris, bool clearMiningRubble, 
                                                bool clearFallenTrees, bool clearStumps, 
                                                bool clearTailingsNotContained, bool clearWetTailingsNotContained, 
                                                bool clearTailingsInStorages, bool clearWetTailingsInStorages)
        {

            User user = PlayerUtils.GetUser(chatClient.Name);

            // Unlike the enable commands, no tasks are re-assigned here, because only the flags
            // that say what to clean change.
            lock (Config.saveLock)
            {
                CleanServerDirector.Config.CleanMiningRubble = clearMiningRubble;
                CleanServerDirector.Config.CleanTreeDebris = clearTreeDebris;
                CleanServerDirector.Config.CleanFallenTrees = clearFallenTrees;
                CleanServerDirector.Config.CleanStumps = clearStumps;
                CleanServerDirector.Config.CleanTailingsNotContained = clearTailingsNotContained;
                CleanServerDirector.Config.CleanWetTailingsNotContained = clearWetTailingsNotContained;
                CleanServerDirector.Config.CleanTailingsInStorages = clearTailingsInStorages;
                CleanServerDirector.Config.CleanWetTailingsInStorages = clearWetTailingsInStorages;

                Configs.SaveConfig();

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(user, Textual.LocalizeStr("Configuration changed."));
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, RconConstants.settingChanged);
                }
            }
        }
        #endregion

        #region ClearTimerWhen
        /// <summary>
        /// Reports the current server time and the state of the periodic cleaner task, found by its
        /// fixed registered name.
        /// </summary>
        [ChatSubCommand("CleanServer", "Check when next periodic clean will happen.", "clear-TimerWhen", ChatAuthorizationLevel.Admin)]
        public static void ClearTimerWhen(IChatClient chatClient)
        {


            string caller = "clear-TimerWhen";

            User user = PlayerUtils.GetUser(chatClient.Name);

            // When the config is null this check is skipped and the method goes on to the lookup
            // below, which also requires a non-null config.
            if (CleanServerDirector.Config != null && !CleanServerDirector.Config.CleanPeriodically)
            {
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.ErrorModuleDisabled(user, caller);
                    return;
                } else
                {
                    Chat.SendRCONMsg(chatClient, RconConstants.moduleOff);
                    return;
                }
               
            }

            // If no tickable is registered under this name, neither branch below runs and the
            // caller receives no reply.
            if (CleanServerDirector.Config != null && TimerManager.HasTickable<TimerCleaner>("Server Cleaner Timer Task"))
            {
                // Uses DateTime.Now, the host's local clock, while clear-SchedWhen reads the time
                // through Timezones.
                var conf = Textual.LocalizeFormat("{0}It is now {1}{2}{3} server time.{4}",
                            "<size=26>", "<color=yellow>", DateTime.Now.ToString("HH:mm"), "</color>", "</size>");

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(user, conf);
                } 

                // The name must match the one used when the timer task was registered, or the
                // lookup comes back null.
                TimerCleaner timerTask = TimerManager.GetTickable<TimerCleaner>("Server Cleaner Timer Task") as TimerCleaner;

                if (timerTask == null)
                {
                    var msg = Textual.LocalizeStr("Unable to find Server Cleaner Timer Task.");

                    if (!Player.CallerRCON(chatClient))
                    {
                        Errors.Error(user, caller, errorDetail: msg);
                        return;
                    } else
                    {
                        Errors.SendRCONError(chatClient, caller, msg);
                        return;
                    }
                }

                if (!Player.CallerRCON(chatClient))
                {
                    var show = TimersDisplay.FormatTimeTimers(timerTask);
                    Chat.SendPlayerConf(user, show);
                }
                else
                {
                    // RCON callers get a fixed current-time constant, followed by the timer
                    // details without rich-text tags.
                    Chat.SendRCONMsg(chatClient, RconConstants.nowServerTime);
                    Chat.SendRCONMsg(chatClient, TimersDisplay.FormatTimeTimersNoTags(timerTask));
                }
            }
        }
        #endregion

        #region ClearSchedWhen
        /// <summary>
        /// Lists every registered ScheduledCleaner with the time left until it runs, provided
        /// scheduled cleaning is enabled.
        /// </summary>
        [ChatSubCommand("CleanServer", "Lists all hours for scheduled cleaner and time left to trigger.", "clear-SchedWhen", ChatAuthorizationLevel.Admin)]

        public static void ClearSchedWhen(IChatClient chatClient)
        {


            string caller = "clearSchedWhen";

            var user = PlayerUtils.GetUser(chatClient.Name);

            if (CleanServerDirector.Config.CleanAtScheduledTime)
            {
                // The null-conditional operator means a null result from TimerManager skips the
                // sort and leaves schedCleaner null, which is handled by the Any check.
                HashSet<ScheduledCleaner> schedCleaner = TimerManager.GetAllSchedulablesType<ScheduledCleaner>()
                                                            ?.OrderBy(x => x.TimeLeft).
                                                            ToHashSet();

                if (schedCleaner != null && schedCleaner.Any())
                {
                    var conf = Textual.LocalizeFormat("{0}It is now {1}{2}{3} server time.{4}",
                                            "<size=26>", "<color=yellow>", Timezones.GetCurrentTime().Value.ToString("HH:mm"), "</color>", "</size>");

                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, conf);
                    } else
                    {
                        Chat.SendRCONMsg(chatClient, RconConstants.nowServerTime);
                    }
                    
                    foreach (ScheduledCleaner timerTask in schedCleaner)
                    {
                        if (!Player.CallerRCON(chatClient))
                        {
                            Chat.SendPlayerConf(user, TimersDisplay.FormatTimeTimers(timerTask));
                        } else
                        {
                            Chat.SendRCONMsg(chatClient, TimersDisplay.FormatTimeTimersNoTags(timerTask));
                        }
                    }
                } else
                {
                    var noHours = Textual.LocalizeStr("There are no hours set for Scheduled Server Cleaner.");
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(user, noHours);
                        return;
                    } else
                    {
                        Chat.SendRCONMsg(chatClient, noHours);
                        return;
                    }
                }
            }
            else
            {
                // When the module is disabled, in-game callers get the standard disabled error and
                // RCON callers an error carrying the moduleOff constant.
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.ErrorModuleDisabled(user, caller);
                    return;
                } else
                {
                    Errors.SendRCONError(chatClient, caller, RconConstants.moduleOff);
                }
            }
        }
        #endregion

        #region ClearLogger
        /// <summary>
        /// Saves the two reporting switches; this method changes no tasks.
        /// </summary>
        [ChatSubCommand("CleanServer", "Configures reporting in console and log.", "clear-logger", ChatAuthorizationLevel.Admin)]

        public static void ClearLogger(IChatClient chatClient, bool reportInConsole, bool reportInLog)
        {
            lock (Config.saveLock)
            {
                CleanServerDirector.Config.ReportInConsole = reportInConsole;
                CleanServerDirector.Config.ReportInLog = reportInLog;


                Configs.SaveConfig();

                string conf = Textual.LocalizeStr("Configuration changed.");
                
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, conf);
                }

            }
        }
        #endregion

        #region ClearAddhour
        /// <summary>
        /// Adds a clock time to the scheduled cleaner list. The text must be exactly five
        /// characters and must parse as a 24-hour HH:mm time before it is saved.
        /// </summary>
        [ChatSubCommand("CleanServer", "Add specific hour to scheduled cleaner.", "clear-AddHour", ChatAuthorizationLevel.Admin)]

        public static void ClearAddHour(IChatClient chatClient, string time)
        {
            string caller = "clear-AddHour";

            // Only surrounding spaces are removed; the stored form is the trimmed text exactly as
            // typed.
            var timeSanitized = time.Trim();
            // Length check before parsing. Example: "7:30" has four characters and is rejected,
            // "07:30" passes, and "12:5" is rejected.
            if (timeSanitized.Length != 5)
            {
                var msg = Textual.LocalizeStr("Time must consist of five characters and colon separating hours and minutes. Example: 12:35");
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(PlayerUtils.GetUser(chatClient.Name), caller, errorDetail: msg);
                    return;
                }
                else
                {
                    Errors.SendRCONError(chatClient, caller, msg);
                    return;
                }

            }

            // Appends seconds and parses exactly as HH:mm:ss. Example: "07:30" becomes "07:30:00"
            // and parses, "25:00" fails on the hour, and "12.30" fails on the separator.
            if (!(DateTime.TryParseExact((timeSanitized + ":00"), "HH:mm:ss", null,
                System.Globalization.DateTimeStyles.None, out _)))
            {
                var msg = Textual.LocalizeFormat("Cannot parse {0} trigger time into DateTime, ensure there are no typos and try again!", timeSanitized);

                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(PlayerUtils.GetUser(chatClient.Name), caller, errorDetail: msg);
                    return;
                }
                else
                {
                    Errors.SendRCONError(chatClient, caller, msg);
                    return;
                }
            }

            lock (Config.saveLock)
            {
                // The time is added to the config list without any check for an entry that already
                // exists.
                CleanServerDirector.Config.ScheduledTime.Add(timeSanitized);


                Configs.SaveConfig();

                // After saving, the scheduled tasks are assigned again from the updated list.
                Assigners.AssignCleanerScheduledTasks();

                string conf = Textual.LocalizeStr("Configuration changed.");

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, conf);
                }

            }
        }
        #endregion

        #region ClearDelHour
        /// <summary>
        /// Removes a clock time from the scheduled list by exact text match.
        /// </summary>
        [ChatSubCommand("CleanServer", "Remove specific hour from scheduled cleaner.", "clear-DelHour", ChatAuthorizationLevel.Admin)]

        public static void ClearDelHour(IChatClient chatClient, string time)
        {
            string caller = "clear-DelHour";

            var timeSanitized = time.Trim();

            // Matching is plain string equality on the trimmed input, so "7:30" does not match a
            // stored "07:30".
            if (CleanServerDirector.Config != null && !CleanServerDirector.Config.ScheduledTime.Any(x => x.Equals(timeSanitized)))
            {
                var msg = Textual.LocalizeStr("Specified time/hour was not found in your config. Nothing to remove.");
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(PlayerUtils.GetUser(chatClient.Name), caller, errorDetail: msg);
                    return;
                } else
                {
                    Errors.SendRCONError(chatClient, caller, msg);
                    return;
                }
                

            }


            lock (Config.saveLock)
            {
                // Removes the matching entry from ScheduledTime, writes a console line, saves, and
                // then assigns the scheduled tasks again from the shorter list.
                CleanServerDirector.Config.ScheduledTime.Remove(timeSanitized);

                Textual.WriteLine(Textual.LocalizeFormat("Removed Server Scheduled Cleaner Task: ({0})", timeSanitized));


                Configs.SaveConfig();

                Assigners.AssignCleanerScheduledTasks();

                string conf = Textual.LocalizeStr("Configuration changed.");

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, conf);
                }

            }
        }
        #endregion

        #region ClearTimer
        /// <summary>
        /// Sets the interval in minutes for the periodic cleaner and sets up its timer task again.
        /// </summary>
        [ChatSubCommand("CleanServer", "Set timer for periodic clean.", "clear-SetTimer", ChatAuthorizationLevel.Admin)]

        public static void ClearTimer(IChatClient chatClient, float timer)
        {

            var caller = "clear-SetTimer";

            // Values of 9 or less are refused. Example: 10 is accepted and 9 is rejected.
            if (timer <= 9)
            {
                var msg = Textual.LocalizeStr("Value must be at least 10 minutes.");
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(PlayerUtils.GetUser(chatClient.Name), caller, errorDetail: msg);
                    return;
                }
                else
                {
                    Errors.SendRCONError(chatClient, caller, msg);
                    return;
                }
            }

            lock (Config.saveLock)
            {
                CleanServerDirector.Config.CleanEveryMinutes = timer;
                Configs.SaveConfig();

                // Re-assigned inside the lock so the timer is built from the interval that was
                // just saved.
                Assigners.AssignCleanerTimerTask();

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConfPropertySet(PlayerUtils.GetUser(chatClient.Name), nameof(Config.CleanEveryMinutes), timer.ToString());
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, RconConstants.settingChanged);
                }

            }
        }
        #endregion

        #region ClearReload
        /// <summary>
        /// Reloads the settings from disk only if the file can first be loaded without errors.
        /// </summary>
        [ChatSubCommand("CleanServer", "Reloads module configuration from the file.", "clear-Reload", ChatAuthorizationLevel.Admin)]

        public static void ClearReload(IChatClient chatClient)
        {
            string caller = "clear-Reload";

            // A null result means the file could not be loaded, so the running config and tasks
            // are left untouched.
            if (Configs.LoadConfig() == null)
            {
                var msg = Textual.LocalizeStr("Your configuration file contains errors, reload aborted.");
                if (!Player.CallerRCON(chatClient))
                {
                    Errors.Error(PlayerUtils.GetUser(chatClient.Name), caller, errorDetail: msg);
                    return;
                }
                else
                {
                    Errors.SendRCONError(chatClient, caller, msg);
                    return;
                }
            }

            lock (Config.saveLock)
            {
                // Both task kinds are assigned again after the reload, because the reloaded file
                // may change times, the interval or the enable flags.
                Configs.ReloadConfig();

                Assigners.AssignCleanerScheduledTasks();
                Assigners.AssignCleanerTimerTask();

                string conf = Textual.LocalizeStr("Configuration has been reloaded.");

                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), conf);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, conf);
                }

            }
        }
        #endregion

        #region TailingsReport
        /// <summary>
        /// Same split as debris-report: in-game callers get wait messages and a background report
        /// that is not awaited, while RCON runs it inline.
        /// </summary>
        [ChatSubCommand("CleanServer", "Generates report on tailings rubble accumulated on the server.", "tailings-report",ChatAuthorizationLevel.Admin)]

        public static void TailingsReport(IChatClient chatClient)
        {
            var cmd = "tailings-report";

            if (!Player.CallerRCON(chatClient))
            {

                User user = PlayerUtils.GetUser(chatClient.Name);
                Chat.SendPlayerConf(user, "Generating report, please wait.");
                Chat.SendPlayerConf(user, "This may take a moment if done first time after the server start.");

                Task.Run(() =>
                {
                    Display.GenerateTailingsReport(chatClient, cmd);
                });
            }
            else
            {
                Display.GenerateTailingsReport(chatClient, cmd);
            }

        }
        #endregion

        #region ClearTailings
        /// <summary>
        /// Each of the four categories runs only if its flag is set, one after another, each on a
        /// pool thread and awaited before the next. Two builders collect the results, one with
        /// colour tags for chat and one plain for RCON, and a stopwatch times the whole run.
        /// </summary>
        [ChatSubCommand("CleanServer", "Removes tailings accumulated on the server, selectively - if needed.", "clear-Tailings", ChatAuthorizationLevel.Admin)]

        public static async Task ClearTailings(IChatClient chatClient, bool clearTailingBlocks = true, bool clearTailingsInStorages = true, bool clearWetTilingsBlocks = true, bool clearWetTilingsInStorages = true)
        {
            // The stopwatch covers the initial notice, every enabled category and the message
            // building, so the reported time covers the whole command.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Restart();
            // Counters stay 0 for skipped categories, so the totals and the summary still add up.
            int tailingsBlocks = 0;
            int tailingsInStorages = 0;
            int wetTailingsBlocks = 0;
            int wetTailingsInStorage = 0;
            var sb = new System.Text.StringBuilder();
            var rcon = new System.Text.StringBuilder();


            var user = PlayerUtils.GetUser(chatClient.Name);

            var conf = Textual.LocalizeStr("Checking tailings objects, please wait...");

            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(user, conf);
            } else
            {
                Chat.SendRCONMsg(chatClient, conf);
            }

            if (clearTailingBlocks)
            {
                // Loose tailings blocks in the world; the generic argument selects the block type
                // to remove.
                tailingsBlocks = await Task.Run(() =>
                {
                    return Cleaners.DestroyTailingsNotContained<TailingsBlock>();
                });

                sb.AppendLine(Textual.LocalizeFormat("Destroyed {0}{1}{2} tailings blocks.",
                    "<color=yellow>", tailingsBlocks.ToString(), "</color>"));

                rcon.AppendLine(Textual.LocalizeFormat("Destroyed {0} tailings blocks.", tailingsBlocks.ToString()));
            }

            if (clearTailingsInStorages)
            {
                // Tailings held as items in storages; the generic argument selects the item type.
                tailingsInStorages = await Task.Run(() =>
                {
                    return Cleaners.DestroyTailingsInStorages<TailingsItem>();
                });

                sb.AppendLine(Textual.LocalizeFormat("Destroyed {0}{1}{2} tailings in storages.",
                    "<color=yellow>", tailingsInStorages.ToString(), "</color>"));

                rcon.AppendLine(Textual.LocalizeFormat("Destroyed {0} tailings blocks in storages.", tailingsInStorages.ToString()));
            }

            if (clearWetTilingsBlocks)
            {

                wetTailingsBlocks = await Task.Run(() =>
                {

                    return Cleaners.DestroyTailingsNotContained<WetTailingsBlock>();
                });


                sb.AppendLine(Textual.LocalizeFormat("Destroyed {0}{1}{2} wet tailings blocks.",
                    "<color=yellow>", wetTailingsBlocks.ToString(), "</color>"));

                rcon.AppendLine(Textual.LocalizeFormat("Destroyed {0} wet tailings blocks.", wetTailingsBlocks.ToString()));
            }

            if (clearWetTilingsInStorages)
            {
                wetTailingsInStorage = await Task.Run(() =>
                {

                    return Cleaners.DestroyTailingsInStorages<WetTailingsItem>();
                });

                sb.AppendLine(Textual.LocalizeFormat("Destroyed {0}{1}{2} we tailings in storages.",
                    "<color=yellow>", wetTailingsInStorage.ToString(), "</color>"));

                rcon.AppendLine(Textual.LocalizeFormat("Destroyed {0} wet tailings blocks in storages.", wetTailingsInStorage.ToString()));
            }

            // Example: 12 blocks plus 30 stored items gives totalTailings 42, plus 5 wet tailings
            // gives a total of 47.
            var totalTailings = tailingsBlocks + tailingsInStorages;
            var totalWetTailings = wetTailingsBlocks + wetTailingsInStorage;

            var total = totalTailings + totalWetTailings;

            sb.AppendLine(Textual.LocalizeFormat("In total: destroyed {0}{1}{2} tailings. {3}{4}{5} tailings and {6}{7}{8} wet tailings"
                , "<color=yellow>", total.ToString(), "</color>"
                , "<color=yellow>", totalTailings.ToString(), "</color>"
                , "<color=yellow>", totalWetTailings.ToString(), "</color>"));

            rcon.AppendLine(Textual.LocalizeFormat("In total destroyed: {0} tailings. {1} tailings and {2} wet tailings.", total.ToString(), totalTailings.ToString(), totalWetTailings.ToString()));

            stopwatch.Stop();

            string timing;
            // Runs under one second get a fixed sentence. Longer runs are formatted as minutes and
            // seconds, for example 83,500 ms shows as "01:23".
            if(stopwatch.Elapsed.TotalMilliseconds < 1000)
            {
                timing = Textual.LocalizeStr("Cleaning took less than a second on your server.");
            }
            else
            {
                timing = Textual.LocalizeFormat("Cleaning took {0} on your server."
                        , TimeSpan.FromMilliseconds(stopwatch.ElapsedMilliseconds).ToString(@"mm\:ss"));
            }

            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(user, sb.ToString());
                Chat.SendPlayerConf(user, timing);
            } else
            {
                Chat.SendRCONMsg(chatClient, rcon.ToString());
                Chat.SendRCONMsg(chatClient, timing);
            }

            
        }
        #endregion

        #region ClearTailingsRadius
        /// <summary>
        /// Works around the calling user's position: block positions within radius of the rounded
        /// position and world objects within radius on the XZ plane. Storage counts are added to
        /// the same totals as block counts when includeContained is set.
        /// </summary>
        [ChatSubCommand("CleanServer", "Clear tailing blocks in set radius.", "clear-tailingsRadius", ChatAuthorizationLevel.Admin)]

        public static void ClearTailingsRadius(User user, int radius, bool includeContained = true, bool clearTailings= true, bool clearWetTailings = true)
        {
            Vector3 position = user.Position;

            int tailingsDestroyed = 0;
            int wetTailingsDestroyed = 0;

            // Blocks is given the integer-rounded position, while the object lookup below uses
            // only the horizontal XZ coordinates.
            HashSet<BlockPosition> tailingPositions = Blocks.GetBlockPositions<TailingsBlock>(radius, position.XYZi());
            HashSet<BlockPosition> wetTailingPositions = Blocks.GetBlockPositions<WetTailingsBlock>(radius, position.XYZi());

            HashSet<Eco.Gameplay.Objects.WorldObject> worldObjectsBounded = ServiceHolder<IWorldObjectManager>.Obj
                .GetObjectsWithin(position.XZ(), radius)
                .ToHashSet();

            // Item stacks are gathered from every object in range before the flags are checked, so
            // this work is done even when the command then refuses.
            HashSet<ItemStack> itemTailings = Items.GetItemStacksFromObjects<TailingsItem>(worldObjectsBounded.ToHashSet());
            HashSet<ItemStack> itemWetTailings = Items.GetItemStacksFromObjects<WetTailingsItem>(worldObjectsBounded.ToHashSet());

            // Refuses when both categories are off, because nothing would be cleaned.
            if (!clearTailings && !clearWetTailings)
            {
                Chat.SendError(Textual.LocalizeStr("At least one category of tailings cleanup must be set to true!"), user);
                return;
            }

            // The "none found" notices are sent whatever the clear flags say, so a user who
            // disabled a category can still see that it had no blocks.
            if(tailingPositions == null ||! tailingPositions.Any())
            {
                var noCloseTail = Textual.LocalizeStr("No tailing blocks in selected radius.");
                Chat.SendPlayerConf(user, noCloseTail);
            }

            if (wetTailingPositions == null || !wetTailingPositions.Any())
            {
                var noWetTail = Textual.LocalizeStr("No wet tailing blocks in selected radius.");
                Chat.SendPlayerConf(user, noWetTail);
            }

            if (clearTailings && tailingPositions != null && tailingPositions.Any())
            {
                tailingsDestroyed += Cleaners.DestroyTailingsNotContained<TailingsBlock>(tailingPositions);

            }


            if (clearWetTailings && wetTailingPositions != null && wetTailingPositions.Any())
            {
                wetTailingsDestroyed += Cleaners.DestroyTailingsNotContained<WetTailingsBlock>(wetTailingPositions);
            }

            // Stored items are added to the same counters as blocks. Example: 3 tailings blocks
            // plus 20 stored tailings items reports 23 tailing blocks.
            if (includeContained)
            {
                if (clearTailings) tailingsDestroyed += Cleaners.DestroyTailingsInStorages<TailingsItem>(itemTailings);
                if (clearWetTailings) wetTailingsDestroyed += Cleaners.DestroyTailingsInStorages<WetTailingsItem>(itemWetTailings);
            }


            var msg = Textual.LocalizeFormat("Destroyed {0} tailing blocks and {1} wet tailing blocks for a total of {2} blocks.", 
                "<color=yellow>" + tailingsDestroyed.ToString() + "</color>", 
                "<color=yellow>" + wetTailingsDestroyed.ToString() + "</color>", 
                "<color=yellow>" + (tailingsDestroyed + wetTailingsDestroyed).ToString() + "</color>" );

            Chat.SendPlayerConf(user, msg);


        }
        #endregion

        #region ClearDebrisRadius
        /// <summary>
        /// Destroys rubble objects, fallen trees and stumps found through the network object
        /// manager, plus branch blocks around the user, each only if its flag is set, and reports
        /// one combined count.
        /// </summary>
        [ChatSubCommand("CleanServer", "Clear debris in set radius.", "clear-DebrisRadius", ChatAuthorizationLevel.Admin)]

        public static void ClearDebrisRadius(User user, int radius, bool clearRubble = true, bool clearTreeDebris = true, 
                                                bool clearFallenTrees = true, bool clearStumps = true)
        {
            Vector3 position = user.Position;

            int destroyedRubble = 0;
            int destroyedTreeDebris = 0;
            int destroyedFallenTrees = 0;
            int destroyedStumps = 0;

            // Uses the user's current position on the XZ plane, so height plays no part in the
            // object search.
            IEnumerable<INetObject> objinRadius = NetObjectManager.Default.GetObjectsWithin(user.Position.XZ(), radius);

            // Uses the non-generic overload, which is then filtered by block type below.
            HashSet<BlockPosition> tilePositions = Blocks.GetBlockPositions(radius, position.XYZi());


            if (objinRadius != null)
            {
                foreach(INetObject target  in objinRadius)
                {
                    if (target != null)
                    {
                        if(clearRubble && target is RubbleObject)
                        {
                            destroyedRubble++;
                            (target as RubbleObject).Destroy();
                        }

                        if (clearFallenTrees && target is TreeEntity)
                        {
                            TreeEntity tree = target as TreeEntity;
                            // A fallen tree counts only when it is not a stump and has a
                            // PlantPack. Because IsStump is tested in both branches, a tree is
                            // counted either here or as a stump, never both.
                            if (tree.Fallen && !tree.IsStump && tree.PlantPack != null)
                            {
                                destroyedFallenTrees++;
                                tree.Destroy();
                            }
                        }

                        if (clearStumps && target is TreeEntity)
                        {
                            
                            TreeEntity tree = target as TreeEntity;
                            // Stumps are destroyed as whole tree entities whether or not they
                            // still carry a trunk.
                            if (tree.IsStump && tree.PlantPack != null)
                            {
                                destroyedStumps++;
                                tree.Destroy();
                            }
                        }
                    }
                }

                // The block sweep sits inside the object null check, so branch debris is cleared
                // only when the object query returned a sequence.
                if(tilePositions != null && tilePositions.Any())
                {
                    foreach(BlockPosition blockPos in tilePositions)
                    {
                        if (blockPos.Block != null)
                        {

                            if (clearTreeDebris && blockPos.Block.Is<TreeDebris>())
                            {
                                destroyedTreeDebris++;

                                // Branch debris is a block and not an object, so it is removed by
                                // deleting the world block at that position.
                                Eco.World.World.DeleteBlock(blockPos.Position);
                            }
                        }
                    }
                }

                

            }

            // The four counters are reported as one sum, with no breakdown by category.
            var msg = Textual.LocalizeFormat("Destroyed {0} objects.", "<color=yellow>" + (destroyedRubble + destroyedTreeDebris + destroyedFallenTrees + destroyedStumps).ToString() + "</color>");
            Chat.SendPlayerConf(user, msg);
        }
        #endregion

        #region ClearTailingsObject
        /// <summary>
        /// Clears tailings items from one targeted world object that has a PublicStorageComponent,
        /// then reports the object, its owner and the counts removed.
        /// </summary>
        [ChatSubCommand("CleanServer", "Clear tailing blocks in target storage.", "clear-tailingsObject", ChatAuthorizationLevel.Admin)]

        public static void ClearTailingsStorage(User user, INetObject target, bool clearTailings = true, bool clearWetTailings = true)
        {
            int tailingsDestroyed = 0;
            int wetTailingsDestroyed = 0;

            // The two checks below each send an error and then carry on; only the third condition,
            // a world object with public storage, leads to any removal.
            if (target == null || !(target is Eco.Gameplay.Objects.WorldObject)) {
                Chat.SendError(Textual.LocalizeStr("You need to target a world object."), user);
            }

            if ( target is Eco.Gameplay.Objects.WorldObject && !(target as Eco.Gameplay.Objects.WorldObject).HasComponent<PublicStorageComponent>())
            {
                Chat.SendError(Textual.LocalizeStr("Targetted world object does not have eligible storage."), user);
            }

            if (target is Eco.Gameplay.Objects.WorldObject && (target as Eco.Gameplay.Objects.WorldObject).HasComponent<PublicStorageComponent>())
            {
                Eco.Gameplay.Objects.WorldObject worldObject = target as Eco.Gameplay.Objects.WorldObject;

                // Quantities are summed over every matching stack to decide whether the storage
                // holds any tailings at all. Example: stacks of 10 and 5 give 15.
                var tailingsCount = Items.GetItemStacksFromObject<TailingsItem>(worldObject).Sum(s => s.Quantity);
                var wetTailingsCount = Items.GetItemStacksFromObject<WetTailingsItem>(worldObject).Sum(s => s.Quantity);

                // Stops with an error when neither type is present, even if a flag for that type
                // was set.
                if (tailingsCount <= 0 && wetTailingsCount <= 0)
                {
                    Chat.SendError(Textual.LocalizeStr("Storage does not have any tailings type item."), user);
                    return;
                }

                if (clearTailings)
                {
                    // Stacks are fetched again for the destroy step, separately from the ones used
                    // for the count check above.
                    HashSet<ItemStack> itemTailings = Items.GetItemStacksFromObject<TailingsItem>(worldObject);
                    tailingsDestroyed += Cleaners.DestroyTailingsInStorages<TailingsItem>(itemTailings);
                }

                if (clearWetTailings)
                {
                    HashSet<ItemStack> itemWetTailings = Items.GetItemStacksFromObject<WetTailingsItem>(worldObject);
                    wetTailingsDestroyed += Cleaners.DestroyTailingsInStorages<WetTailingsItem>(itemWetTailings);
                }

                // OneUser gives a single user from the owners; when it returns null the text falls
                // back to "Unowned property."
                User owner = worldObject.Owners.OneUser();
                var ownerName = Textual.LocalizeStr("Unowned property.");
                if(owner != null)
                {
                    ownerName = owner.UILink();
                }

                var msg = Textual.LocalizeFormat("Target was {0} belonging to: {1}", "<color=yellow>" + worldObject.UILink() + "</color>", ownerName);
                Chat.SendPlayerConf(user, msg);

                // Counts are item quantities taken from the storage, although the message calls
                // them blocks.
                var msg2 = Textual.LocalizeFormat("Destroyed {0} tailing blocks and {1} wet tailing blocks for a total of {2} blocks in the target storage.",
                "<color=yellow>" + tailingsDestroyed.ToString() + "</color>",
                "<color=yellow>" + wetTailingsDestroyed.ToString() + "</color>",
                "<color=yellow>" + (tailingsDestroyed + wetTailingsDestroyed).ToString() + "</color>");

                Chat.SendPlayerConf(user, msg2);

            }

            


        }
        #endregion


    }
}
