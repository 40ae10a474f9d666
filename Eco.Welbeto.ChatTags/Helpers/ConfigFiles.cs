/*
 * Loads, normalizes and writes the chat tag configuration file, which is held in
 * ChatTagsDirector.Config. Every save first removes duplicate memberships, sorts tags and member
 * lists, and corrects EMGroup tags marked as self-assignable, so the file is always written in
 * that cleaned form. A reload reads the file again and then reapplies tags to players.
 * UpdateMemberProperties compares stored member IDs with the live users. When any differ, it saves
 * and then reloads, so the in-memory config is replaced by what was just written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eco.EM.Framework;
using Eco.EM.Framework.FileManager;
using Eco.EM.Framework.Utils;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.ChatTags.Helpers
{
    /// <summary>
    /// Class that contain helper methods for performing IO operations on
    /// .Json files (deserializing, serializing, filtering etc.).
    /// </summary>
    internal class ConfigFiles
    {
        /// <summary>
        /// Reads the config from its file.
        /// </summary>
        /// <returns>The Config object, or null if it could not be read.</returns>
        public static Config LoadConfig()
        {
            try
            {
                // Any read failure is logged and turned into a null config rather than thrown, so
                // callers must handle null.
                return FileManager<Config>.ReadTypeHandledFromFile(Defaults.configsPath, Config.configFileName);
            }
            catch (Exception e)
            {
                Errors.ErrorConsoleLoadingData(Config.configFullName, e);
                return null;
            }
        }

        /// <summary>
        /// Writes fresh configs files within ECO folder provided by my magical FileManager
        /// </summary>
        internal static void LoadGenerateConfigs()
        {
            // The config is saved right after loading, so a file that was just read is written
            // back in normalized form.
            ChatTagsDirector.Config = LoadConfig();
            SaveConfig();

            // This null check comes after the save, so the unable-config error is reported only
            // once a save has been attempted.
            if (ChatTagsDirector.Config == null)
                Errors.ErrorConsoleUnableConfig(Config.configFullName);
        }

        /// <summary>
        /// Method responsible for reloading config and retagging all players.
        /// </summary>
        internal static void ReloadConfig()
        {
            ChatTagsDirector.Config = LoadConfig();
            // The tags are reloaded before their properties are checked, so the check sees the
            // tags built from the new config.
            Relays.ReloadTags();
            Tags.CheckCorrectTagProperties();
        }

        /// <summary>
        /// Method responsible for writing config.
        /// </summary>
        public static void SaveConfig()
        {
            try
            {
                // Duplicates are removed before sorting and before the self-assign fix, so each
                // later step works on the reduced member lists.
                DistinctifyMemberships(ChatTagsDirector.Config);
                SortListsInConfigs(ChatTagsDirector.Config);
                CheckSelfAssignedRequirements(ChatTagsDirector.Config);

                // Any exception from the normalizing steps or the write is logged and swallowed,
                // so a failed save leaves the old file in place without stopping the caller.
                FileManager<Config>.WriteTypeHandledToFile(ChatTagsDirector.Config, Defaults.configsPath, Config.configFileName);
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleSavingData(Config.configFullName, ex);
            }
        }

        internal static void CheckDepsFolder()
        {
            // If mainPath is null, the path becomes a bare "Dependencies" folder relative to the
            // working directory.
            string path = Path.Combine(Defaults.mainPath ?? "", "Dependencies");
            string foundMessage = "Dependencies folder located in " + Defaults.mainPath;
            string deleteMessage = "Please delete it, as .dlls within are no longer needed and may cause issues with other mods.";

            // The folder is only reported with two warnings and is never deleted here.
            if (Directory.Exists(path))
            {
                Textual.WriteLine(foundMessage, true, Log.LogType.Warn);
                Textual.WriteLine(deleteMessage, true, Log.LogType.Warn);
            }
        }

        static void SortListsInConfigs(Config config)
        {
            if (config?.PlayerTags == null || !config.PlayerTags.Any())
                return;

            // Tags are ordered by name with the default culture-aware string comparison, and each
            // member list is then ordered by member name.
            config.PlayerTags.Sort((x, y) => string.Compare(x.TagName, y.TagName));

            foreach (var tagPlayers in config.PlayerTags)
            {
                if (tagPlayers?.Members != null && tagPlayers.Members.Count > 0)
                    tagPlayers.Members.Sort((x, y) => string.Compare(x.Name, y.Name));

                if (tagPlayers?.HideForMembers != null && tagPlayers.HideForMembers.Count > 0)
                    tagPlayers.HideForMembers.Sort((x, y) => string.Compare(x.Name, y.Name));
            }
        }

        static void DistinctifyMemberships(Config config)
        {
            // The early exit skips the loop when no tag reports duplicates, and the loop then
            // touches only the tags that do.
            if (config?.PlayerTags == null || !config.PlayerTags.Any(x => x.HasMemberDuplicates()))
                return;

            foreach (var tag in config.PlayerTags.Where(tag => tag.HasMemberDuplicates()))
                tag.RemoveMemberDuplicates();
        }

        static void CheckSelfAssignedRequirements(Config config)
        {
            if (config?.PlayerTags == null || !config.PlayerTags.Any(t => t.HasWrongSelfAssignProps()))
                return;

            foreach (var tag in config.PlayerTags.Where(t => t.HasWrongSelfAssignProps()))
            {
                // The message is built and logged for each tag that was fixed, so there is one
                // warning per corrected tag.
                string message = Textual.LocalizeFormat("Fixed wrong properties of {0} tag. It is an EMGroup tag, it cannot be self assigned.", tag.TagName);
                tag.FixSelfAssigned();
                Textual.WriteLine(ConsoleColor.White, message, true, Log.LogType.Warn);
            }
        }

        internal static void UpdateMemberProperties(Config config)
        {
            if (config?.PlayerTags == null)
                return;

            bool any = false;
            foreach (var tag in config.PlayerTags)
            {
                if (tag != null)
                {
                    var updatedList = new List<Member>();
                    var toRemove = new List<Member>();

                    // Members of the list are not replaced during this loop, because changing a
                    // List while enumerating it throws; replacements are gathered and applied
                    // after the loop.
                    foreach (var member in tag.Members)
                    {
                        if (member != null)
                        {
                            var user = PlayerUtils.GetUser(member.Name);
                            // A member whose name no longer resolves to a user is left unchanged.
                            if (user != null)
                            {
                                var tempMember = Player.CreateMember(user);

                                if (!member.Equals(tempMember))
                                {
                                    any = true;
                                    // Only SlgId and SteamId changes are logged, ignoring case,
                                    // though any difference that Equals detects still causes a
                                    // replacement.
                                    if (!member.SlgId.Equals(tempMember.SlgId, StringComparison.OrdinalIgnoreCase))
                                        Textual.WriteLine(Style.MemberPropertyChanged(tag.TagName, member.Name, nameof(Member.SlgId)), true, Log.LogType.Info);

                                    if (!member.SteamId.Equals(tempMember.SteamId, StringComparison.OrdinalIgnoreCase))
                                        Textual.WriteLine(Style.MemberPropertyChanged(tag.TagName, member.Name, nameof(Member.SteamId)), true, Log.LogType.Info);

                                    updatedList.Add((Member)user);
                                    toRemove.Add(member);
                                }
                            }
                        }
                    }
                    // Changed members are removed and their rebuilt versions appended, so for
                    // members [A, B] where only B changed, the list becomes [A, B']; the next save
                    // re-sorts it by name.
                    if (updatedList.Any())
                    {
                        foreach (var member in toRemove)
                            tag.Members.Remove(member);
                        tag.Members.AddRange(updatedList);
                    }
                }
            }

            // Saving writes the corrected IDs, and the reload then reads them back and reapplies
            // tags to every player.
            if (any)
            {
                SaveConfig();
                ReloadConfig();
            }
        }
    }
}
