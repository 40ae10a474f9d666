/*
 * Adds admin chat subcommands under a ManagePlayer command that change a player's specialty points
 * (stars), level, talents and skill levels, or reset the whole character. Each command checks
 * whether the caller is an RCON client: in-game callers get UI links, colour tags, info panels and
 * confirmation boxes, while RCON callers get plain names and no confirmation. Commands write
 * straight to the target User's UserXP, Skillset and Talentset. They then raise Changed
 * notifications and skill events so views pick up the new values. Full resets go through two
 * private helpers, one per caller kind, that run the same reset steps and disconnect the target
 * when a scroll-gated skill requires a relog.
 */
namespace Eco.Welbeto.PlayerManager
{
    using Eco.Core.Controller;
    using Eco.Core.Utils.Logging;
    using Eco.EM.Framework.Utils;
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Skills;
    using Eco.Gameplay.Systems.Chat;
    using Eco.Gameplay.Systems.Messaging.Chat.Commands;
    using Eco.Gameplay.Systems.TextLinks;
    using Eco.ModKit.Statics;
    using Eco.Welbeto.Helpers;
    using Eco.Welbeto.PlayerManager.Helpers;
    using Eco.Shared.Localization;
    using Eco.Shared.Utils;
    using Player = Eco.Welbeto.Helpers.Player;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Runtime.CompilerServices;
    using Eco.Shared.Services;

    /// <summary>
    /// The class has no fields, so no state is kept between commands. Every command reads and
    /// writes the target User's live objects directly. The parameterless ManagePlayer method only
    /// anchors the subcommands declared below it.
    /// </summary>
    [ChatCommandHandler]
    public class Skills
    {
        #region Managing commands

        // ==============================================================================
        // === Managing commands ========================================================
        // ==============================================================================

        // ---------------------------------------
        /* Command: Maneage player */
        [ChatCommand("ManagePlayer", "WelbetoToolbox: Player skills management related commands.", ChatAuthorizationLevel.User)]
        public static void ManagePlayer() { }

        // ---------------------------------------
        /* Command: Grants or deducts specialty points */
        [ChatSubCommand("ManagePlayer", "Grants or deducts exact amount of specialty points.", "grant-spec", ChatAuthorizationLevel.Admin)]
        public static void GrantSpectPoint(IChatClient chatClient, User targetUser, int amount)
        {
            // The command name is passed to every error helper so the error text names the
            // subcommand that failed.
            const string cmd = "grant-spec";
            // Only free stars are checked, so a deduction can never dig into invested points. With
            // 3 stars available, an amount of -3 gives 0 and is allowed, while -5 gives -2 and is
            // rejected with nothing changed. Positive amounts always pass this check.
            if (targetUser.UserXP.StarsAvailable + amount < 0)
            {
                string err0 = Textual.LocalizeStr("Target player does not have free specialty points to deduct.");
                // The same two-way split appears in every command. An in-game caller is resolved
                // to a User by chat client name so the error reaches them in game. An RCON caller
                // gets the error written back on its own chat client.
                if (!Player.CallerRCON(chatClient))
                {
                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: err0);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, cmd, argumentName: err0);
                }
                return;
            }
            // The signed amount goes to Data.ChangeSpecPoints, so one call covers both granting
            // (positive) and deducting (negative).
            Data.ChangeSpecPoints(amount, targetUser);
            if (!Player.CallerRCON(chatClient))
            {
                // The colour tags are passed as format arguments rather than written into the
                // localized text, so translations need not carry markup. The RCON message below
                // uses the plain name and no tags.
                string msg = Textual.LocalizeFormat("{0}'s specialty points have been changed by {1}{2}{3}", targetUser.UILink(), "<color=yellow>", amount.ToString(), "</color>");
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msg);
            }
            else
            {
                string msgRCon = Textual.LocalizeFormat("{0}'s specialty points have been changed by {1}", targetUser.Name, amount.ToString());
                Chat.SendRCONMsg(chatClient, msgRCon);
            }
        }

        // ---------------------------------------
        /* Command: Grants specident points to everyone */
        [ChatSubCommand("ManagePlayer", "Grants exact amount of specialty points to everyone", "grant-specAll", ChatAuthorizationLevel.Admin)]
        public static async Task GrantSpecAll(IChatClient chatClient, int amount)
        {
            const string cmd = "grant-specAll";
            // The confirmation text is built before the amount is validated, but only the in-game
            // path shows it.
            StringBuilder confMsg = new StringBuilder();
            confMsg.AppendLine(Textual.LocalizeFormat("This will grant {0}{1}{2} stars to every single player on your server!", "<color=yellow>", amount.ToString(), "</color>"));
            confMsg.AppendLine(Textual.LocalizeStr("Are you sure you want to continue?"));
            // The already localized text is wrapped as a FormattableString with no arguments,
            // because ConfirmBoxAsync takes that type.
            FormattableString msgConfMessage = FormattableStringFactory.Create(confMsg.ToString());
            // Zero and negative amounts are refused here, unlike grant-spec, so this command can
            // only add stars and never take them from everyone at once.
            if (amount <= 0)
            {
                string err0 = Textual.LocalizeStr("When targetting everyone, amount must be positive!");
                if (!Player.CallerRCON(chatClient))
                {
                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: err0);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, cmd, argumentName: err0);
                }
                return;
            }

            if (!Player.CallerRCON(chatClient))
            {
                User caller = PlayerUtils.GetUser(chatClient.Name);
                bool confirmResult = false;
                // Execution pauses until the caller answers the box. No user is changed before the
                // caller confirms.
                confirmResult = await Awaitable.ConfirmBoxAsync(caller, msgConfMessage);
                if (confirmResult)
                {
                    // Stars are added directly to StarsAvailable for each entry in
                    // UserManager.Users, rather than through Data.ChangeSpecPoints as grant-spec
                    // does.
                    foreach (User user in UserManager.Users)
                    {
                        // The try sits inside the loop so a failure on one user is reported by
                        // name and the loop goes on to the remaining users.
                        try
                        {
                            user.UserXP.StarsAvailable += amount;
                        }
                        catch (Exception ex)
                        {
                            string errArgumentName = Textual.LocalizeFormat("Unable to grant spec points to {0}.", user.UILink());
                            string errLog = Textual.LocalizeFormat("Unable to grant spec points to {0}.", user.Name);
                            Welbeto.Errors.Error(caller, cmd, errLog, argumentName: errArgumentName);
                        }
                    }
                    // The success message and the server log line are sent even when some users
                    // failed in the loop above.
                    string msg = Textual.LocalizeFormat("Everyone has been granted {0} specialty points.", amount.ToString());
                    Chat.SendPlayerConf(caller, msg);
                    Textual.WriteLine(Textual.LocalizeFormat("{0} has granted {1} specialty points to everyone on the server.", caller.Name, amount.ToString()));
                }
                else
                {
                    // A declined confirmation ends the command without changing anything and
                    // without sending a message.
                    return;
                }
            }
            else
            {
                // The RCON path skips the confirmation and applies the grant at once. Per-user
                // failures are reported back on the RCON client instead of in game.
                foreach (User user in UserManager.Users)
                {
                    try
                    {
                        user.UserXP.StarsAvailable += amount;
                    }
                    catch (Exception ex)
                    {
                        string errArgumentName = Textual.LocalizeFormat("Unable to grant spec points to {0}.", user.Name);
                        Welbeto.Errors.SendRCONError(chatClient, cmd, argumentName: errArgumentName);
                    }
                }
                string msgConf = Textual.LocalizeFormat("Everyone has been granted {0} specialty points.", amount.ToString());
                string msgLog = Textual.LocalizeFormat("{0} has granted {1} specialty points to everyone on the server.", chatClient.Name, amount.ToString());
                Chat.SendRCONMsg(chatClient, msgConf);
                Textual.WriteLine(msgLog);
            }
        }

        // ---------------------------------------
        /* Command: Syncronizes player's level with their skills invested spec and earned stars */
        [ChatSubCommand("ManagePlayer", "Syncronizes player's level to invested specialities and earned stars.", "player-lvlSync", ChatAuthorizationLevel.Admin)]
        public static void PlayerLvlSync(IChatClient chatClient, User targetUser)
        {
            const string cmd = "player-lvlSync";
            // The specialty count, reported below as stars invested, and the free stars are both
            // read before anything is changed. These two numbers are the only input to the level
            // calculation.
            int cachedLevel = targetUser.Skillset.SpecialtyCount;
            int freeStars = targetUser.UserXP.StarsAvailable;
            // The expected number of earned stars is invested plus free minus 2. For example, 3
            // specialties and 1 free star give 2 earned stars, shown below as level 3. A result
            // below zero is clamped to 0.
            int calculatedLevel = cachedLevel + targetUser.UserXP.StarsAvailable - 2;
            if (calculatedLevel <= 0)
            {
                calculatedLevel = 0;
            }

            // When the stored earned stars already match, nothing is written and the result is
            // reported as an error.
            if (targetUser.UserXP.TotalStarsEarned == calculatedLevel)
            {
                string err0 = Textual.LocalizeStr("Player's level is correct, no need to sync.");
                if (!Player.CallerRCON(chatClient))
                {
                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: err0);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, cmd, argumentName: err0);
                }
                return;
            }
            // Earned stars are overwritten first, and then Data.UpdateSpecPoints runs.
            // StarsAvailable is then put back to the value saved before the sync, so the player's
            // free points stay the same whatever that call recalculates.
            targetUser.UserXP.TotalStarsEarned = calculatedLevel;
            Data.UpdateSpecPoints(targetUser);
            targetUser.UserXP.StarsAvailable = freeStars;
            // The Changed notifications and RefreshSkills make clients and dependent values pick
            // up the new star counts.
            targetUser.Changed(nameof(User.SpecialtyPoints));
            targetUser.Changed(nameof(User.XP));
            targetUser.Skillset.RefreshSkills();
            // The shown level is earned stars plus one. This is the same mapping that
            // player-lvlSet uses when it stores level minus one.
            int correctLevel = targetUser.UserXP.TotalStarsEarned + 1;
            string msgText = Textual.LocalizeFormat("Total stars invested: {0}, Stars available: {1}, calculated correct level {2}",
                                                    cachedLevel.ToString(), freeStars.ToString(), correctLevel.ToString());
            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgText);
            }
            else
            {
                Chat.SendRCONMsg(chatClient, msgText);
            }

        }

        // ---------------------------------------
        /* Command: Sets specified player's level */
        [ChatSubCommand("ManagePlayer", "Sets specified player level.", "player-lvlSet", ChatAuthorizationLevel.Admin)]
        public static void PlayerLvlSet(IChatClient chatClient, User targetUser, int level)
        {
            const string cmd = "player-lvlSet";
            string err0 = Textual.LocalizeStr("Level must be higher than zero.");
            // Only levels of 1 or higher get past this check.
            if (level <= 0)
            {
                if (!Player.CallerRCON(chatClient))
                {
                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: err0);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, cmd, errMsg2: err0);
                }
                return;
            }
            if (level - 1 < 0)
            {
                level = 1;
            }
            // Levels are stored as earned stars minus one, so setting level 5 stores 4 earned
            // stars. StarsAvailable is not set here; any recount is left to Data.UpdateSpecPoints.
            targetUser.UserXP.TotalStarsEarned = level - 1;
            Data.UpdateSpecPoints(targetUser);
            targetUser.Changed(nameof(User.SpecialtyPoints));
            targetUser.Changed(nameof(User.XP));
            targetUser.Skillset.RefreshSkills();
            string msgText = Textual.LocalizeFormat("Player level has been set to {0}", level.ToString());
            if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgText);
            }
            else
            {
                Chat.SendRCONMsg(chatClient, msgText);
            }

        }

        // ---------------------------------------
        /* Command: Report of players specialty points */
        [ChatSubCommand("ManagePlayer", "Lists free and invested speciality points of the target player.", "spec-report", ChatAuthorizationLevel.Admin)]
        public static void SpecReport(IChatClient chatClient, User targetUser)
        {
            // This command only reads values and changes nothing. The invested count comes from
            // the skillset and the free count from UserXP.
            int currentSpecPoints = targetUser.Skillset.SpecialtyCount;
            int availableStarPoints = targetUser.UserXP.StarsAvailable;
            // In game, free points are shown in yellow and invested ones in red. Invested points
            // are labelled locked because grant-spec only lets free stars be deducted.
            if (!Player.CallerRCON(chatClient))
            {
                User user = PlayerUtils.GetUser(chatClient.Name);
                string msgSpecFree = Textual.LocalizeFormat(
                    "{0}'s free specialty points {1}{2}{3} - these can be deducted.",
                    targetUser.UILink(), "<color=yellow>", availableStarPoints.ToString(), "</color>");
                string msgSpecLocked = Textual.LocalizeFormat(
                    "{0}'s invested specialty points {1}{2}{3} - these are locked.",
                    targetUser.UILink(), "<color=red>", currentSpecPoints.ToString(), "</color>");
                Chat.SendPlayerConf(user, msgSpecFree);
                Chat.SendPlayerConf(user, msgSpecLocked);
            }
            else
            {
                string msgSpecFree = Textual.LocalizeFormat(
                    "{0}'s free specialty points {1} - these can be deducted.",
                    targetUser.Name, availableStarPoints.ToString());
                string msgSpecLocked = Textual.LocalizeFormat(
                    "{0}'s invested specialty points {1} - these are locked.",
                    targetUser.Name, currentSpecPoints.ToString());
                Chat.SendRCONMsg(chatClient, msgSpecFree);
                Chat.SendRCONMsg(chatClient, msgSpecLocked);
            }
        }

        // ---------------------------------------
        /* Command: Unlearn specific talent for player */
        [ChatSubCommand("ManagePlayer", "Unlearns specific talent for target user. Use /talents-list to get correct name parameter.", "talent-unlearn", ChatAuthorizationLevel.Admin)]
        public static void TalentUnlearn(IChatClient chatClient, User targetUser, string talentName)
        {
            const string cmd = "talent-unlearn";
            // The sanitized name is used both for the lookup and in the not-found message below.
            talentName = Data.SanitizeSkillTalent(talentName);
            // A user with no talents at all gets a dedicated error, and no name lookup is tried.
            if (targetUser.Talentset.Talents.Count > 0)
            {
                // Data.GetUserTalent resolves the name against this user's talents and returns
                // null when nothing matches. That null leads to the reference listing further
                // down.
                Type talentType = Data.GetUserTalent(targetUser, talentName);
                if (talentType != null)
                {
                    // The resolved type is checked again against the talent set before it is
                    // cleared. A type that resolves but is not held gives its own error.
                    if (targetUser.Talentset.HasTalent(talentType))
                    {
                        // The group's UI link is taken before the talent is cleared, so it can
                        // still be shown in the messages.
                        string talentUI = Data.GetTalent(talentType).TalentGroupType.UILink();
                        targetUser.Talentset.ClearTalent(talentType);
                        // The message to the target names the caller by chat client name. It is
                        // only sent if the target is online.
                        string msg = Textual.LocalizeFormat("User {0} removed your talent {1}.", chatClient.Name,
                                                            talentUI);
                        if (!Player.CallerRCON(chatClient))
                        {
                            User caller = PlayerUtils.GetUser(chatClient.Name);
                            targetUser.Talentset.ClearTalent(talentType);
                            string msgConf = Textual.LocalizeFormat("Unlearnt talent {0} for player {1}.",
                                                                    talentUI, targetUser.UILink());
                            string msgLog = Textual.LocalizeFormat("User {0} removed talent {1} for player {2}.",
                                                                   caller.Name, talentType.Name, targetUser.Name);
                            Chat.SendPlayerConf(caller, msgConf);
                            Textual.WriteLine(msgLog);
                        }
                        else
                        {
                            string msgConf = Textual.LocalizeFormat("Unlearnt talent {0} for player {1}.", talentType.Name,
                                                                    targetUser.Name);
                            Chat.SendRCONMsg(chatClient, msgConf);
                        }
                        // The target is informed only while online; the removal itself has already
                        // been applied either way.
                        if (Player.IsOnline(targetUser))
                        {
                            Chat.SendPlayerConf(true, targetUser, msg);
                        }
                    }
                    else
                    {
                        string err1 = Textual.LocalizeStr("This talent does not seem to be among target user's talents.");
                        if (!Player.CallerRCON(chatClient))
                        {
                            Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: err1);
                        }
                        else
                        {
                            Welbeto.Errors.SendRCONError(chatClient, cmd, errMsg2: err1);
                        }
                        return;
                    }
                }
                else
                {
                    // When the name matches nothing, the command shows the user's full talent list
                    // so the caller can retry with a valid name.
                    string err2 = Textual.LocalizeFormat("Could not find {0} among target user's talents.", talentName);
                    string err2a = Textual.LocalizeStr("Displaying all user's talents for reference.");
                    if (!Player.CallerRCON(chatClient))
                    {
                        User caller = PlayerUtils.GetUser(chatClient.Name);
                        Chat.SendPlayerConf(caller, err2);
                        Chat.SendPlayerConf(caller, err2a);
                        // The in-game caller's User is passed to TalentList as its chat client, so
                        // the list opens in that caller's info panel.
                        TalentList(caller, targetUser);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, err2);
                        Chat.SendRCONMsg(chatClient, err2a);
                        TalentList(chatClient, targetUser);
                    }
                    return;
                }
            }
            else
            {
                Errors.ErrorUserNoTalents(chatClient, targetUser, cmd);
            }
        }

        // ---------------------------------------
        /* Command: List all talents for user */
        [ChatSubCommand("ManagePlayer", "Lists talents for a targetted user, with their intenral ID names for commands.", "talents-list", ChatAuthorizationLevel.Admin)]
        public static void TalentList(IChatClient chatClient, User targetUser)
        {
            const string cmd = "talent-list";
            if (targetUser.Talentset.Talents.Count > 0)
            {
                // In game the list opens as an info panel with a fixed panel id. RCON callers get
                // the plain-text list from a separate helper.
                if (!Player.CallerRCON(chatClient))
                {
                    User caller = PlayerUtils.GetUser(chatClient.Name);
                    string textMsg = Data.GetPlayerTalentsNamesUI(targetUser);
                    caller.Player.OpenInfoPanel($"Talents list for user {targetUser.UILink()}", textMsg, $"welbeto-talentsinfo");
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, Data.GetPlayerTalentsNames(targetUser));
                }
            }
            else
            {
                Errors.ErrorUserNoTalents(chatClient, targetUser, cmd);
            }
        }

        // ---------------------------------------
        /* Command: Reset player's talents */
        [ChatSubCommand("ManagePlayer", "Resets player's talents and allows to pick them again.", "talents-reset", ChatAuthorizationLevel.Admin)]
        public static void TalentsReset(IChatClient chatClient, User targetUser)
        {
            // Each talent is unlearned one by one by index, and then ClearTalents empties the set.
            // With an empty set the loop does nothing and the messages are still sent.
            for (int i = 0; i < targetUser.Talentset.Talents.Count; i++)
            {
                Type talent = targetUser.Talentset.Talents[i];
                targetUser.Talentset.UnLearnTalent(talent);
            }
            targetUser.Talentset.ClearTalents();
            // The log line is built up front and written last, after the caller and target have
            // been told.
            string msgLog = Textual.LocalizeFormat("{0} has issued reset of talents for user {1}", chatClient.Name, targetUser.Name);
            if (!Player.CallerRCON(chatClient))
            {
                string msgConf = Textual.LocalizeFormat("Reset talents for user {0}", targetUser.UILink());
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgConf);
            }
            else
            {
                string msgRCon = Textual.LocalizeFormat("Reset talents for user {0}", targetUser.Name);
                Chat.SendRCONMsg(chatClient, msgRCon);
            }
            // The target is notified only while online. There is no confirmation step, unlike
            // player-reset and player-refundspec.
            if (Player.IsOnline(targetUser))
            {
                string msgTarget = Textual.LocalizeFormat("{0} has reset your talents for you.", chatClient.Name);
                Chat.SendPlayerConf(targetUser, msgTarget);
            }
            Textual.WriteLine(msgLog);
        }

        // ---------------------------------------
        /* Command: Reset player */
        [ChatSubCommand("ManagePlayer", "Resets player to the starting state", "player-reset", ChatAuthorizationLevel.Admin)]
        public static async Task ResetPlayer(IChatClient chatClient, User targetUser)
        {
            const string cmd = "player-reset";
            // Offline targets are refused before any caller handling. The reset helpers expect a
            // live Player for the stomach and disconnect steps.
            if (!Player.IsOnline(targetUser))
            {
                Errors.ErrorPlayerNotOnline(chatClient, cmd, targetUser);
                return;
            }
            // In-game callers go through the confirmation-based helper, which is awaited. RCON
            // callers go through the direct helper, which runs without asking.
            if (!Player.CallerRCON(chatClient))
            {
                await ResetPlayerUserCaller(PlayerUtils.GetUser(chatClient.Name), targetUser);
            }
            else
            {
                ResetPlayerRCONCaller(chatClient, targetUser);
            }
        }

        // ---------------------------------------
        /* Command: Refund player specialty points */
        [ChatSubCommand("ManagePlayer", "Resets player's skills and refunds their specialisation points.", "player-refundspec", ChatAuthorizationLevel.Admin)]
        public static async Task PlayerRefundSpec(IChatClient chatClient, User targetUser)
        {
            const string cmd = "player-refundspec";
            // The confirmation text stays empty for RCON callers, who are never shown a box. The
            // in-game branch fills it in.
            FormattableString msgConfMessage = $"";
            // The log line names the caller by chat client name and is written only after a refund
            // succeeds.
            string msgLog = Textual.LocalizeFormat("{0} has refunded {1} spec points.", chatClient.Name, targetUser.Name);
            if (!Player.IsOnline(targetUser))
            {
                Errors.ErrorPlayerNotOnline(chatClient, cmd, targetUser);
                return;
            }

            string msgConf;
            string msgRec;
            if (!Player.CallerRCON(chatClient))
            {
                // Line breaks and styling are passed as format arguments so the localized text
                // carries no markup. The question is then appended before the text is wrapped for
                // the confirmation box.
                string before = Textual.LocalizeFormat(
                    "Specialization reset target: {0}{1}You are about to {2}refund{3} target player spec points.{4}This will reset their skills and {5}release all{6} assigned spec points!{7}",
                    targetUser.UILink(), "<br>", "<color=red>", "</color>", "<br>", "<u>", "</u>", "<br>");
                string after = Textual.LocalizeFormat("{0}Are you sure you want to continue?", "<br>");
                before += after;
                msgConfMessage = FormattableStringFactory.Create(before);
                msgConf = Textual.LocalizeFormat("You have refunded {0} spec points.", targetUser.UILink());
                msgRec = Textual.LocalizeFormat("User {0} has refunded your spec points. Skills have been reset.", PlayerUtils.GetUser(chatClient.Name).UILink());
            }
            else
            {
                msgConf = Textual.LocalizeFormat("You have refunded {0} spec points.", targetUser.Name);
                msgRec = Textual.LocalizeFormat("User {0} has refunded your spec points. Skills have been reset.", chatClient.Name);
            }

            // The try covers the confirmation and the whole refund. Any exception is reported to
            // the caller with its message, and no success message is sent.
            try
            {
                bool result = false;
                if (!Player.CallerRCON(chatClient))
                {
                    result = await Awaitable.ConfirmBoxAsync(PlayerUtils.GetUser(chatClient.Name), msgConfMessage);
                }
                else
                {
                    // RCON callers are treated as having confirmed.
                    result = true;
                }

                if (result)
                {
                    // Both counts are read before the reset, because resetting the skillset
                    // discards them and the refund is calculated from them.
                    int currentSpecPoints = targetUser.Skillset.SpecialtyCount;
                    int availableStarPoints = targetUser.UserXP.StarsAvailable;
                    // Known skills are collected before the reset so that PointsChanged can be
                    // raised for each of them afterwards.
                    HashSet<Skill> skillsToUpdate = Data.GetKnownSkills(targetUser);
                    // Talents are reset before skills, and user stats are rebuilt before the star
                    // count is written.
                    targetUser.Talentset.ResetAllTalents();
                    targetUser.Skillset.Reset();
                    StaticModPlayer.BuildUserStats(targetUser);
                    // The refund is invested minus one plus free. For example, 4 specialties and 2
                    // free stars give 5 available. With 0 specialties and 0 free stars the result
                    // is -1, which the next check clamps to 0.
                    targetUser.UserXP.StarsAvailable = currentSpecPoints - 1 + availableStarPoints;
                    if (targetUser.UserXP.StarsAvailable < 0)
                    {
                        targetUser.UserXP.StarsAvailable = 0;
                    }
                    // A null or empty set of known skills skips the per-skill notifications.
                    if (skillsToUpdate != null && skillsToUpdate.Any())
                    {
                        skillsToUpdate.ForEach(s =>
                        {
                            targetUser.Skillset.PointsChanged(targetUser, s);
                        });
                    }
                    // The global skills event, the user-specific events and the property Changed
                    // notifications all fire, so every listener sees the reset.
                    Skill.OnSkillsChanged.Invoke();
                    UserManager.OnPlayerSkillsChanged.Invoke(targetUser);
                    UserManager.OnPlayerDefaultsChanged.Invoke(targetUser);
                    targetUser.Changed(nameof(User.SpecialtyPoints));
                    targetUser.Changed(nameof(User.XP));
                    Textual.WriteLine(msgLog);
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgConf);
                    }
                    else
                    {
                        Chat.SendRCONMsg(chatClient, msgConf);
                    }
                    if (Player.IsOnline(targetUser))
                    {
                        // The target is notified only if still online.
                        Chat.SendPlayerConf(true, true, targetUser, msgRec);
                    }
                }
                else
                {
                    // The cancel message exists only for in-game callers, because the RCON path
                    // always counts as confirmed.
                    if (!Player.CallerRCON(chatClient))
                    {
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), Textual.LocalizeStr("Character spec refund cancelled."));
                    }
                }
            }
            catch (Exception ex)
            {
                string errArgumentName = Textual.LocalizeFormat("There was a problem with {0}. See log for details.", "spec refund");
                if (!Player.CallerRCON(chatClient))
                {
                    Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, errArgumentName, ex.Message);
                }
                else
                {
                    Welbeto.Errors.SendRCONError(chatClient, cmd, argumentName: errArgumentName, errMsg2: ex.Message);
                }
            }
        }

        // ---------------------------------------
        /* Command: Resets specific job (skill) for player */
        [ChatSubCommand("ManagePlayer", "Resets profession (skill).", "job-reset", ChatAuthorizationLevel.Admin)]
        public static async Task JobReset(IChatClient chatClient, User targetUser, string skillName, bool toUnlearnt = true)
        {
            const string cmd = "job-reset";
            // The target must be online, as with the other skill-changing commands.
            if (!Player.IsOnline(targetUser))
            {
                Errors.ErrorPlayerNotOnline(chatClient, cmd, targetUser);
                return;
            }
            // The sanitized name is used for every lookup. The raw name is kept for the
            // unknown-skill error.
            string skillSanitized = Data.SanitizeSkillTalent(skillName);
            Skillset skillSet = targetUser.Skillset;
            Talentset talentSet = targetUser.Talentset;
            // A skill name passes three checks in turn: it must exist, it must not match more than
            // one skill, and the user must know it. Each failure has its own error.
            if (Data.ExistsSkill(skillSanitized))
            {
                if (!Data.IsMultipleNotLiteralSkill(skillSanitized))
                {
                    Type targetSkillType = Data.GetMatchSkillAsType(skillSanitized);
                    Skill targetSkill = Data.GetSkillInSkillSet(targetSkillType, skillSet);
                    // A missing skillset entry and a skill the user does not know both lead to the
                    // unknown-skill error.
                    if (targetSkill != null && Data.KnowsSkill(targetSkill, targetSkillType, targetUser))
                    {
                        // Root skills are refused, so whole skill trees cannot be reset this way.
                        if (Data.IsRootSkill(targetSkill))
                        {
                            Errors.ErrorRootSkill(chatClient, cmd, targetSkill);
                            return;
                        }
                        else
                        {
                            // The tree's RequiresScroll flag decides whether the skill can be put
                            // back to the unlearnt state.
                            SkillTree skillTree = SkillTree.SkillTreeFromSkill(targetSkillType);
                            bool isUnlearnable = skillTree.RequiresScroll;
                            // Talent types are gathered from all of the skill's talent groups into
                            // one list, then each is unlearned. Types the user never picked are
                            // passed to UnLearnTalent too.
                            if (targetSkill.Talents != null && targetSkill.Talents.Count > 0)
                            {
                                List<TalentGroup> talents = targetSkill.Talents.ToList();
                                List<Type> iTalents = new();
                                foreach (TalentGroup talentItem in talents)
                                {
                                    foreach (Type talentType in talentItem.Talents)
                                    {
                                        iTalents.Add(talentType);
                                    }
                                }
                                foreach (Type talentType in iTalents)
                                {
                                    talentSet.UnLearnTalent(talentType);
                                }
                            }
                            // The level is saved before the reset; further down it decides whether
                            // one specialty point is refunded.
                            int previousLevel = targetSkill.Level;
                            // The level reset, the profession update and the skill's OnReset hook
                            // run in this order, before any rebuild of the skillset.
                            Data.ResetSkillLevel(targetUser, targetSkill.Type);
                            Data.UpdateProfession(targetUser, targetSkill.RootSkillTree);
                            targetSkill.OnReset(targetUser);
                            // The unlearnt path runs only when the caller asked for it and the
                            // tree requires a scroll.
                            if (toUnlearnt && isUnlearnable)
                            {
                                if (!Player.CallerRCON(chatClient))
                                {
                                    User caller = PlayerUtils.GetUser(chatClient.Name);
                                    // The info box is awaited, so the skillset rebuild below waits
                                    // until the in-game caller closes it. RCON callers get no box.
                                    if (caller.Player != null)
                                    {
                                        StringBuilder requireScrollSB = new();
                                        requireScrollSB.AppendLine("<align=center>");
                                        requireScrollSB.AppendLine(Textual.LocalizeFormat("Skill {0} requires a scroll to learn and will be reset to the {1}unlearnt{2} state.", targetSkill.UILink(), "<color=green>", "</color>"));
                                        requireScrollSB.AppendLine(Textual.LocalizeFormat("To update skill panel view, {0}target player's relog{1} is needed.", "<b>", "</b>"));
                                        requireScrollSB.AppendLine(Textual.LocalizeFormat("{0} will be disconnected briefly.", targetUser.UILink()));
                                        string msgInfoText = requireScrollSB.ToString();
                                        await caller.Player.OkBoxAwaitable(Textual.Localize(msgInfoText));
                                    }
                                }
                                if (skillTree != null && skillTree.RequiresScroll)
                                {
                                    // Every other skill is saved with its level, the skillset is
                                    // cleared, and the saved skills are learned again at their old
                                    // levels, which leaves the target skill out. For example, with
                                    // A at 3, B (the target) and C at 5, A and C come back at 3
                                    // and 5 and B is gone.
                                    List<Skill> skMoveExempt = new List<Skill>();
                                    foreach (Skill skillTreeHasSkill in targetUser.Skillset.Skills)
                                    {
                                        if (skillTreeHasSkill.Type != targetSkillType)
                                        {
                                            skMoveExempt.Add(skillTreeHasSkill);
                                        }
                                    }
                                    targetUser.Skillset.Clear();
                                    if (skMoveExempt.Count > 0)
                                    {
                                        foreach (Skill skillWillStay in skMoveExempt)
                                        {
                                            // A skill is learned again only if its type still
                                            // resolves and the cleared set does not already hold
                                            // it. Its level is forced only if the skill is now
                                            // present.
                                            if (Data.GetSkillFromType(skillWillStay.Type) != null && skillSet[skillWillStay.Type] == null)
                                            {
                                                skillSet.LearnSkill(skillWillStay.Type);
                                            }
                                            if (skillSet.GetSkill(skillWillStay.Type) != null)
                                            {
                                                skillSet.GetSkill(skillWillStay.Type).ForceSetLevel(targetUser, skillWillStay.Level);
                                            }
                                        }
                                    }
                                }
                            }
                            // One specialty point is returned only if the skill had a level above
                            // zero before the reset.
                            if (previousLevel > 0)
                            {
                                Data.ChangeSpecPoints(1, targetUser);
                            }
                            // The profession is updated again from the tree root after any
                            // rebuild. Views, the skillset refresh, the event and the Changed
                            // notifications then follow so clients see the final state.
                            Data.UpdateProfession(targetUser, skillTree.Root);
                            Data.UpdateTargetSkillViews(targetUser, targetSkill.Type);
                            skillSet.RefreshSkills();
                            Skill.OnSkillsChanged.Invoke();
                            skillSet.Changed(nameof(Skillset.Skills));
                            targetUser.Changed(nameof(User.Skillset));
                            targetUser.Changed(nameof(User.Skills));
                            string msgLog = Textual.LocalizeFormat("{0} has abandoned skill {1} for user {2}", 
                                                                    chatClient.Name, targetSkill.DisplayName.ToString(), targetUser.Name);
                            if (!Player.CallerRCON(chatClient))
                            {
                                User caller = PlayerUtils.GetUser(chatClient.Name);
                                string msgInfoTarget = Textual.LocalizeFormat("{0} has abandoned your skill {1} for you.", caller.UILink(), targetSkill.UILink());
                                string msgInfoUser = Textual.LocalizeFormat("Abandoned skill {0} for user {1}", targetSkill.UILink(), targetUser.UILink());
                                Chat.SendPlayerConf(true, targetUser, msgInfoTarget);
                                Chat.SendPlayerConf(caller, msgInfoUser);
                            }
                            else
                            {
                                string msgRCon = Textual.LocalizeFormat("Abandoned skill {0} for user {1}", targetSkill.DisplayName.ToString(), targetUser.Name);
                                Chat.SendRCONMsg(chatClient, msgRCon);
                            }
                            Textual.WriteLine(msgLog);
                            // If unlearning was requested but the tree needs no scroll, the level
                            // reset has still been applied; this error only tells the caller the
                            // skill could not be made unlearnt.
                            if (!isUnlearnable && toUnlearnt)
                            {
                                Errors.ErrorUnlearntNoScroll(chatClient, cmd);
                            }

                            // After unlearning, the target is disconnected so the client reloads
                            // its skill panel. The catch covers a client that has already gone.
                            if (isUnlearnable && toUnlearnt)
                            {
                                if (targetUser.Player != null && targetUser.Player.Client != null)
                                {
                                    try
                                    {
                                        targetUser.Player.Client.Disconnect("Relog required!", "Skills UI Update required, please relog!");
                                    }
                                    catch (Exception ex)
                                    {
                                        Welbeto.Errors.ErrorConsole("Tried to kick player for skills update, but it is no longer online.");
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The skill exists in general but this user does not know it.
                        Errors.ErrorUserPropUnknown(chatClient, cmd, skillName, targetSkillType);
                    }
                }
                else
                {
                    // The sanitized name matched more than one skill.
                    Errors.ErrorMultipleProp(chatClient, cmd, skillSanitized);
                }
            }
            else
            {
                Errors.ErrorPropNotExists(chatClient, cmd);
            }
        }

        // ---------------------------------------
        /* Command: Sets specific job (skill) for player */
        [ChatSubCommand("ManagePlayer", "Sets profession (skill) to the desired level.", "job-set", ChatAuthorizationLevel.Admin)]
        public static void JobSet(IChatClient chatClient, User targetUser, string skillName, int level)
        {
            const string cmd = "job-set";
            // Offline targets are refused before any parsing.
            if (!Player.IsOnline(targetUser))
            {
                Errors.ErrorPlayerNotOnline(chatClient, cmd, targetUser);
                return;
            }
            string skillSanitized = Data.SanitizeSkillTalent(skillName);
            Skillset skillSet = targetUser.Skillset;
            Talentset talentSet = targetUser.Talentset;
            if (Data.ExistsSkill(skillSanitized))
            {
                if (!Data.IsMultipleNotLiteralSkill(skillSanitized))
                {
                    Type targetSkillType = Data.GetMatchSkillAsType(skillSanitized);
                    // A name that passed the existence checks but yields no type ends the command
                    // with no message.
                    if (targetSkillType == null)
                    {
                        return;
                    }
                    // A level of 0 is not applied here; the caller is pointed to job-reset
                    // instead.
                    if (level != 0)
                    {
                        // Levels above 7 are capped, so a request for 9 sets 7.
                        if (level > 7)
                        {
                            level = 7;
                        }
                        if (level < 0)
                        {
                            level = 0;
                        }
                        // An unknown skill is learned first so it can be given a level. This means
                        // job-set can also grant new skills.
                        if (!Data.IsSkillInSkillset(targetSkillType, skillSet))
                        {
                            skillSet.LearnSkill(targetSkillType);
                        }
                        Skill targetSkill = Data.GetSkillInSkillSet(targetSkillType, skillSet);
                        if (targetSkill != null)
                        {
                            // Root skills cannot be set, the same as in job-reset.
                            if (!Data.IsRootSkill(targetSkill))
                            {
                                // Requesting the current level is reported as an error and changes
                                // nothing.
                                if (targetSkill.Level != level)
                                {
                                    // When raising a level, only the level is forced and talents
                                    // are kept. When lowering it, the branch below also strips
                                    // talents.
                                    if (level > targetSkill.Level)
                                    {
                                        int previousLevel = Data.GetCurrentSkillLevel(targetSkill);
                                        Data.ForceSkillLevel(targetUser, targetSkill.Type, level);
                                        if (previousLevel > 0 && level <= 0)
                                        {
                                            Data.ChangeSpecPoints(1, targetUser);
                                        }
                                        Data.UpdateTargetSkillViews(targetUser, targetSkill.Type);
                                        // Views are refreshed for both the skill and the skill at
                                        // the root of its tree.
                                        Data.UpdateTargetSkillViews(targetUser, skillSet.GetSkill(targetSkill.RootSkillTree).Type);
                                        skillSet.RefreshSkills();
                                        Skill.OnSkillsChanged.Invoke();
                                        string msgLog = Textual.LocalizeFormat("{0} has his skill {1} set to level {2} by {3}", 
                                                                               targetUser.Name, targetSkill.DisplayName.ToString(), level.ToString(), chatClient.Name);
                                        if (!Player.CallerRCON(chatClient))
                                        {
                                            string msgConf = Textual.LocalizeFormat("You have set skill {0} to level {1} for player {2}", 
                                                                                    targetSkill.UILink(), level.ToString(), targetUser.UILink());
                                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgConf);
                                        }
                                        else
                                        {
                                            string msgRCon = Textual.LocalizeFormat("You have set skill {0} to level {1} for player {2}", 
                                                                                    targetSkill.DisplayName.ToString(), level.ToString(), targetUser.Name);
                                            Chat.SendRCONMsg(chatClient, msgRCon);
                                        }
                                        Textual.WriteLine(msgLog);
                                        if (Player.IsOnline(targetUser))
                                        {
                                            string msgTarget = Textual.LocalizeFormat(
                                                "{0} has set your skill {1} to level {2}", chatClient.Name, targetSkill.UILink(), level.ToString());
                                            Chat.SendPlayerConf(true, targetUser, msgTarget);
                                        }
                                    }
                                    else
                                    {
                                        // When lowering, the level is forced and then every talent
                                        // the skill offers, across all its groups, is removed from
                                        // the user's talent list. Going from 5 to 2 therefore
                                        // removes talents from all tiers, not just the higher
                                        // ones. Removal uses Talents.Remove directly, not
                                        // UnLearnTalent as job-reset does.
                                        Data.ForceSkillLevel(targetUser, targetSkill.Type, level);
                                        List<TalentGroup> talents = targetSkill.Talents.ToList();
                                        List<Type> iTalents = new();
                                        foreach (TalentGroup talentItem in talents)
                                        {
                                            foreach (Type talentType in talentItem.Talents)
                                            {
                                                iTalents.Add(talentType);
                                            }
                                        }
                                        foreach (Type talentType in iTalents)
                                        {
                                            talentSet.Talents.Remove(talentType);
                                        }
                                        Data.UpdateTargetSkillViews(targetUser, targetSkill.Type);
                                        Data.UpdateTargetSkillViews(targetUser, skillSet.GetSkill(targetSkill.RootSkillTree).Type);
                                        skillSet.RefreshSkills();
                                        Skill.OnSkillsChanged.Invoke();
                                        if (!Player.CallerRCON(chatClient))
                                        {
                                            string msgConf = Textual.LocalizeFormat("You have set skill {0} to level {1} for player {2}", 
                                                                                    targetSkill.UILink(), level.ToString(), targetUser.UILink());
                                            Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), msgConf);
                                        }
                                        else
                                        {
                                            string msgRCon = Textual.LocalizeFormat("You have set skill {0} to level {1} for player {2}", 
                                                                                    targetSkill.DisplayName.ToString(), level.ToString(), targetUser.Name);
                                            Chat.SendRCONMsg(chatClient, msgRCon);
                                        }
                                        Textual.WriteLine(Textual.LocalizeFormat("{0} has his skill {1} set to level {2} by {3}", 
                                                                                 targetUser.Name, targetSkill.DisplayName.ToString(), level.ToString(), chatClient.Name));
                                        if (Player.IsOnline(targetUser))
                                        {
                                            string msgTarget = Textual.LocalizeFormat(
                                                "{0} has set your skill {1} to level {2}", chatClient.Name, targetSkill.UILink(), level.ToString());
                                            Chat.SendPlayerConf(true, targetUser, msgTarget);
                                        }
                                    }
                                }
                                else
                                {
                                    // The requested level equals the current one, so nothing
                                    // changes.
                                    string msgErr = Textual.LocalizeStr("Skill already on requested level.");
                                    if (!Player.CallerRCON(chatClient))
                                    {
                                        Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: msgErr);
                                    }
                                    else
                                    {
                                        Welbeto.Errors.SendRCONError(chatClient, cmd, errMsg2: msgErr);
                                    }
                                }
                            }
                            else
                            {
                                Errors.ErrorRootSkill(chatClient, cmd, targetSkill);
                            }
                        }
                        else
                        {
                            Errors.ErrorUserPropUnknown(chatClient, cmd, skillName, targetSkillType);
                        }
                    }
                    else
                    {
                        // The hint names job-reset as the command for taking a skill down to zero.
                        string msgErr = Textual.LocalizeFormat("Selected level 0. To reset skill, please use command: {0}", $"job-reset");
                        if (!Player.CallerRCON(chatClient))
                        {
                            Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, argumentName: msgErr);
                        }
                        else
                        {
                            Welbeto.Errors.SendRCONError(chatClient, cmd, errMsg2: msgErr);
                        }
                    }
                }
                else
                {
                    Errors.ErrorMultipleProp(chatClient, cmd, skillSanitized);
                }
            }
            else
            {
                Errors.ErrorPropNotExists(chatClient, cmd);
            }
        }

        #endregion Manging commands

        #region Helper functions

        // --------------------------------------------------------------------------------
        private static async Task ResetPlayerUserCaller(User user, User targetUser)
        {
            // Line breaks and styling are passed as format arguments, and the question is appended
            // before the text is wrapped for the confirmation box.
            string before = Textual.LocalizeFormat(
                "Character reset target: {0}{1}You are about to {2}reset{3} target player to the starting state.{4}This action {5}cannot be undone{6}!{7}",
                targetUser.UILink(), "<br>", "<color=red>", "</color>", "<br>", "<u>", "</u>", "<br>");
            string after = Textual.LocalizeFormat("{0}Are you sure you want to continue?", "<br>");
            before += after;
            FormattableString msgConfMessage = FormattableStringFactory.Create(before);
            // The try covers the confirmation and the whole reset. Any exception is reported to
            // the caller with its message.
            try
            {
                if (await Awaitable.ConfirmBoxAsync(user, msgConfMessage))
                {
                    bool requireRestart;
                    // If any of the target's skills needs a scroll, the reset also clears the
                    // skillset and disconnects the target so their skill panel is rebuilt.
                    if (Data.AnyRequireScroll(targetUser))
                    {
                        requireRestart = true;
                        StringBuilder requireScrollSB = new();
                        requireScrollSB.AppendLine("<align=center>");
                        requireScrollSB.AppendLine(Textual.LocalizeFormat("Target player has skills that {0}required scroll{1} to learn. These will be set to {2}unlearnt{3}.", 
                                                                          "<color=yellow>", "</color>", "<color=green>", "</color>"));
                        requireScrollSB.AppendLine(Textual.LocalizeFormat(
                            "To update skill panel view, {0}target player's relog{1} is needed.", "<color=yellow>", "</color>"));
                        requireScrollSB.AppendLine(Textual.LocalizeFormat("{0} will be disconnected briefly.", targetUser.UILink()));
                        string msgInfoText = requireScrollSB.ToString();
                        // The caller must close the info box before the reset starts.
                        await user.Player.OkBoxAwaitable(Textual.Localize(msgInfoText));
                        targetUser.Inventory.Clear();
                        targetUser.Talentset.ResetAllTalents();
                        // Only this scroll branch clears the skillset before resetting it. The
                        // other branch resets it without clearing.
                        targetUser.Skillset.Clear();
                        targetUser.Skillset.Reset();
                        // XP is brought to zero by adding its negative through AddExperience. For
                        // example, 350.5 XP gets -350.5 added.
                        float currxp = targetUser.UserXP.XP;
                        targetUser.UserXP.AddExperience(-currxp);
                        StaticModPlayer.BuildUserStats(targetUser);
                        // Once the spec points are recalculated, they are forced to 1 available
                        // and 0 earned, which is level 1 under the earned-plus-one mapping used by
                        // player-lvlSync.
                        Data.UpdateSpecPoints(targetUser);
                        targetUser.UserXP.StarsAvailable = 1;
                        targetUser.UserXP.TotalStarsEarned = 0;
                        Data.ResetSurvivalSkill(targetUser);
                        // Refreshing the views of all known skills happens only in the scroll
                        // branch.
                        Data.UpdateAllKnownSkillsViews(targetUser);
                        // The stomach is emptied only when a Player object exists. Calories are
                        // cleared, every entry is removed, and the nutrient averages are
                        // recalculated.
                        if (targetUser.Player != null)
                        {
                            Stomach stomach = targetUser.Player.User.Stomach;
                            stomach.ClearCalories(targetUser.Player);
                            stomach.Contents.RemoveAll((StomachEntry entry) => true);
                            stomach.RecalcAverageNutrients();
                        }
                        UserManager.OnPlayerSkillsChanged.Invoke(targetUser);
                        UserManager.OnPlayerDefaultsChanged.Invoke(targetUser);
                        targetUser.Skillset.RefreshSkills();
                        Skill.OnSkillsChanged.Invoke();
                        targetUser.Changed(nameof(User.SpecialtyPoints));
                        targetUser.Changed(nameof(User.XP));
                    }
                    else
                    {
                        // This branch runs the same sequence without clearing the skillset,
                        // without the all-skills view refresh, and without the later disconnect.
                        requireRestart = false;
                        targetUser.Inventory.Clear();
                        targetUser.Talentset.ResetAllTalents();
                        targetUser.Skillset.Reset();
                        float currxp = targetUser.UserXP.XP;
                        targetUser.UserXP.AddExperience(-currxp);
                        StaticModPlayer.BuildUserStats(targetUser);
                        Data.UpdateSpecPoints(targetUser);
                        targetUser.UserXP.StarsAvailable = 1;
                        targetUser.UserXP.TotalStarsEarned = 0;
                        Data.ResetSurvivalSkill(targetUser);
                        if (targetUser.Player != null)
                        {
                            Stomach stomach = targetUser.Player.User.Stomach;
                            stomach.ClearCalories(targetUser.Player);
                            stomach.Contents.RemoveAll((StomachEntry entry) => true);
                            stomach.RecalcAverageNutrients();
                        }
                        UserManager.OnPlayerSkillsChanged.Invoke(targetUser);
                        UserManager.OnPlayerDefaultsChanged.Invoke(targetUser);
                        targetUser.Skillset.RefreshSkills();
                        Skill.OnSkillsChanged.Invoke();
                        targetUser.Changed(nameof(User.SpecialtyPoints));
                        targetUser.Changed(nameof(User.XP));
                    }
                    // Confirmation, log line and target notice are sent before any disconnect, so
                    // an online target can still receive the notice.
                    string msgConf = Textual.LocalizeFormat("You have reset{0} character to the starting state.", targetUser.UILink());
                    string msgRec = Textual.LocalizeFormat("User {0} has reset your character to the starting state", user.UILink());
                    Textual.WriteLine(Textual.LocalizeFormat("{0} has reset {1} to starting state.", 
                                                             user.Name, targetUser.Name));
                    Chat.SendPlayerConf(user, msgConf);
                    if (Player.IsOnline(targetUser))
                    {
                        Chat.SendPlayerConf(true, targetUser, msgRec);
                    }
                    if (requireRestart)
                    {
                        // The disconnect runs only when a Player and a Client exist. A throw here
                        // is logged to the console and does not reach the outer catch.
                        if (targetUser.Player != null && targetUser.Player.Client != null)
                        {
                            try
                            {
                                targetUser.Player.Client.Disconnect("Disconnected due to skills update!", "Skills UI Update was performed, you are safe to come back.");
                            }
                            catch (Exception ex)
                            {
                                Welbeto.Errors.ErrorConsole("Tried to kick player for skills update, but it is no longer online.");
                            }
                        }
                    }
                }
                else
                {
                    // A declined confirmation changes nothing and tells the caller the reset was
                    // cancelled.
                    Chat.SendPlayerConf(user, Textual.LocalizeStr("Character reset cancelled."));
                }
            }
            catch (Exception ex)
            {
                string errArgumentName = Textual.LocalizeFormat("There was a problem with {0}. See log for details.", "character reset");
                Welbeto.Errors.Error(user, "player-reset", errArgumentName, ex.Message);
            }
        }

        // --------------------------------------------------------------------------------
        private static void ResetPlayerRCONCaller(IChatClient chatClient, User targetUser)
        {
            // The RCON path has no confirmation and no info box. Apart from that it runs the same
            // two reset variants as the in-game helper, chosen by the same scroll check.
            bool isUnlearnable = Data.AnyRequireScroll(targetUser);
            try
            {
                if (isUnlearnable)
                {
                    targetUser.Inventory.Clear();
                    targetUser.Talentset.ResetAllTalents();
                    targetUser.Skillset.Clear();
                    targetUser.Skillset.Reset();
                    float currxp = targetUser.UserXP.XP;
                    targetUser.UserXP.AddExperience(-currxp);
                    StaticModPlayer.BuildUserStats(targetUser);
                    Data.UpdateSpecPoints(targetUser);
                    targetUser.UserXP.StarsAvailable = 1;
                    targetUser.UserXP.TotalStarsEarned = 0;
                    Data.ResetSurvivalSkill(targetUser);
                    Data.UpdateAllKnownSkillsViews(targetUser);
                    if (targetUser.Player != null)
                    {
                        Stomach stomach = targetUser.Player.User.Stomach;
                        stomach.ClearCalories(targetUser.Player);
                        stomach.Contents.RemoveAll((StomachEntry entry) => true);
                        stomach.RecalcAverageNutrients();
                    }
                    UserManager.OnPlayerSkillsChanged.Invoke(targetUser);
                    UserManager.OnPlayerDefaultsChanged.Invoke(targetUser);
                    targetUser.Skillset.RefreshSkills();
                    Skill.OnSkillsChanged.Invoke();
                    targetUser.Changed(nameof(User.SpecialtyPoints));
                    targetUser.Changed(nameof(User.XP));
                }
                else
                {
                    targetUser.Inventory.Clear();
                    targetUser.Talentset.ResetAllTalents();
                    targetUser.Skillset.Reset();
                    float currxp = targetUser.UserXP.XP;
                    targetUser.UserXP.AddExperience(-currxp);
                    StaticModPlayer.BuildUserStats(targetUser);
                    Data.UpdateSpecPoints(targetUser);
                    targetUser.UserXP.StarsAvailable = 1;
                    targetUser.UserXP.TotalStarsEarned = 0;
                    Data.ResetSurvivalSkill(targetUser);
                    if (targetUser.Player != null)
                    {
                        Stomach stomach = targetUser.Player.User.Stomach;
                        stomach.ClearCalories(targetUser.Player);
                        stomach.Contents.RemoveAll((StomachEntry entry) => true);
                        stomach.RecalcAverageNutrients();
                    }
                    UserManager.OnPlayerSkillsChanged.Invoke(targetUser);
                    UserManager.OnPlayerDefaultsChanged.Invoke(targetUser);
                    targetUser.Skillset.RefreshSkills();
                    Skill.OnSkillsChanged.Invoke();
                    targetUser.Changed(nameof(User.SpecialtyPoints));
                    targetUser.Changed(nameof(User.XP));
                }
                // Here the disconnect happens before the messages are sent. So when the target is
                // disconnected, the online check below decides whether the notice still reaches
                // them.
                if (isUnlearnable)
                {
                    if (targetUser.Player != null && targetUser.Player.Client != null)
                    {
                        try
                        {
                            targetUser.Player.Client.Disconnect("Disconnected due to skills update!", "Skills UI Update was performed, you are safe to come back.");
                        }
                        catch (Exception ex)
                        {
                            Welbeto.Errors.ErrorConsole("Tried to kick player for skills update, but it is no longer online.");
                        }
                    }
                }
                string msgRec = Textual.LocalizeFormat("User {0} has reset your character to the starting state", chatClient.Name);
                Textual.WriteLine(Textual.LocalizeFormat("{0} has reset {1} to starting state.", chatClient.Name, targetUser.Name));
                // Which RCON confirmation is sent depends only on the scroll check, so it can
                // mention a disconnect even when the target had no client to disconnect.
                if (isUnlearnable)
                {
                    string msgConf = Textual.LocalizeFormat(
                        "You have reset {0} character to the starting state. Target player was disconnected to apply the changes.", targetUser.Name);
                    Chat.SendRCONMsg(chatClient, msgConf);
                }
                else
                {
                    string msgConf = Textual.LocalizeFormat("You have reset {0} character to the starting state.", targetUser.Name);
                    Chat.SendRCONMsg(chatClient, msgConf);
                }
                if (Player.IsOnline(targetUser))
                {
                    Chat.SendPlayerConf(true, targetUser, msgRec);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the reset is sent back on the RCON client with its message.
                // Steps that finished before the throw are not undone.
                string errArgumentName = Textual.LocalizeFormat("There was a problem with {0}. See log for details.", "character reset");
                Welbeto.Errors.SendRCONError(chatClient, "player-reset", errArgumentName, ex.Message);
            }
        }

        #endregion Helper functions
    }
}
