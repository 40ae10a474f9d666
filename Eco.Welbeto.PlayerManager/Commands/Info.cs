/*
 * Provides ManagePlayer chat subcommands that report player IP addresses, shared connections, the
 * online population and the player-info tooltip settings. Each command can answer a player in game
 * or an RCON caller, and it asks Player.CallerRCON which path to take. In-game callers get
 * coloured text, UI links and info panels through Chat.SendPlayerConf or OpenInfoPanel, while RCON
 * callers get plain text through Chat.SendRCONMsg. The tooltip commands change the shared
 * PlayerManagerDirector.Config under configSaveLock, save it and call
 * Tooltips.InvalidatePlayerInfo, and the reload command replaces Config under that same lock. Ip
 * can also query an HTTP geolocation service through RetrieveGeoInfoAsync, which returns null on
 * failure so that Ip falls back to sending only the bare address.
 */
using Eco.EM.Framework.Logging;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.PlayerManager.Entities;
using Eco.Welbeto.PlayerManager.Helpers;
using Eco.Welbeto.Entities;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Eco.Shared.Utils;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using static Eco.Welbeto.PlayerManager.Helpers.Style;
using Player = Eco.Welbeto.Helpers.Player;


namespace Eco.Welbeto.PlayerManager.Commands
{
    /// <summary>
    /// The ChatCommandHandler attribute exposes the static ChatSubCommand methods below to the chat
    /// command system. Each method is attached to the ManagePlayer parent command with its own name
    /// and authorization level.
    /// </summary>
    [ChatCommandHandler]
    internal class Info
    {
        /// <summary>
        /// Checks users IP Address. Simple check is user defined as input.
        /// All lookup info is as a response to commands. Commands as such does the client validation
        /// </summary>
        /// <param name="chatClient"></param>
        /// <param name="userToCheck"></param>
        /// <param name="simple"></param>
        [ChatSubCommand("ManagePlayer", "Gets the IP Address of the player. Allows for simple or detailed localization info.", "ip", ChatAuthorizationLevel.Admin)]
        public static async Task Ip(IChatClient chatClient, User userToCheck, bool simple = false)
        {
            // This command name is passed to every error helper in this method, so the failure
            // message names the command that failed.
            string cmd = "ip";
            // RCON callers never reach the geolocation branch, so this warning is sent ahead of
            // their plain address.
            string warningRcon = Textual.LocalizeStr("Only simple IP check is available though RCON.");
         
            // A target who is offline is rejected before any address is extracted, and the caller
            // gets a not-online error.
            if (!Player.IsOnline(userToCheck))
            {
                Errors.ErrorPlayerNotOnline(chatClient, cmd, userToCheck);
                return;
            }

            // A null result means no address could be obtained. That case skips all output below
            // and ends in ErrorUnableIp at the final else.
            var extractedIP = Player.ExtractIp(userToCheck);
            if (extractedIP != null)
            {
                string ipText;
                // In game, the text carries the target's UI link and wraps the address in yellow
                // colour tags. For RCON it uses the plain user name, because RCON output has no
                // link support.
                if (!Player.CallerRCON(chatClient))
                {
                    ipText = Textual.LocalizeFormat("The IP Address of user: {0} is: {1} {2} {3}",
                        new string[] { userToCheck.UILink(), "<color=yellow>", extractedIP, Tags.End});
                }
                else
                {
                    ipText = Textual.LocalizeFormat("The IP Address of user: {0} is: {1}", new string[] { userToCheck.Name, extractedIP });
                }

                //Simple RCON response
                if(Player.CallerRCON(chatClient))
                {
                    // An RCON caller always gets the warning, then the address, and returns here,
                    // whatever the simple flag says.
                    Chat.SendRCONMsg(chatClient, warningRcon);
                    Chat.SendRCONMsg(chatClient, ipText);
                    return;
                }
                //Else it is online player call and will proceed here as an async Task.
                await Task.Run(async () =>
                {
                    //and user to show the output to is player when calling from chat.
                    //player online has already been checked
                    if (!simple)
                    {
                        // The detailed path looks up the issuing user by chat client name. If that
                        // user is null there is no one to reply to, so the abort is logged only to
                        // the console.
                        var user = PlayerUtils.GetUser(chatClient.Name);
                        if(user == null)
                        {
                            Eco.Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("While checking IP Address, issuing user was null. Command aborted."));
                            return;
                        }

                        // Only remote clients are sent to the geolocation service. Clients whose
                        // connection reports IsLocal get the local-address messages in the else
                        // branch instead.
                        if (!userToCheck.Client.IsLocal)
                        {
                            // The wait notice goes out before the await because the lookup can
                            // take up to the five-second HTTP timeout set in RetrieveGeoInfoAsync.
                            var pleaseWait = Textual.LocalizeFormat("{0}{1}Please wait... Retrieving detailed IP Address information... {2} This will take a few seconds.{3}",
                                new string[] { Tags.White, Tags.StartItalic, Tags.EndItalic, Tags.End });
                            Chat.SendPlayerConf(user, pleaseWait);

                            // The result is null when the request fails, throws, times out or
                            // returns no content. Any of these lands in the else branch below.
                            var result = await RetrieveGeoInfoAsync(extractedIP);
                            if (result != null)
                            {
                                // The service can report a failed lookup inside a successful HTTP
                                // reply by setting StatusCode to "ERROR". In that case the caller
                                // gets the service's status text and then the basic address line.
                                if (result.StatusCode == "ERROR")
                                {
                                    Errors.ErrorNoIPDetails(user, cmd, result.StatusCode, result.StatusMessage);
                                    Chat.SendPlayerConf(user, ipText);
                                }
                                else
                                {
                                    // The array fills fourteen placeholders. Slots 0 and 1 colour
                                    // the word ISP, and each of country, city, region and timezone
                                    // then takes three slots: opening tag, value, closing tag. For
                                    // example, {2}{3}{4} become "<color=yellow>", CountryName and
                                    // Tags.End.
                                    string ipInfo = Textual.LocalizeFormat("User's {0}ISP{1} is located in: {2} {3} {4} City: {5} {6} {7} Region: {8} {9} {10} Timezone: {11} {12} {13}",
                                        new string[] { "<color=yellow>", Tags.End,
                                                        "<color=yellow>", result.CountryName, Tags.End,
                                                        "<color=yellow>", result.CityName, Tags.End,
                                                        "<color=yellow>", result.RegionName, Tags.End,
                                                        "<color=yellow>", result.TimeZone, Tags.End});

                                    // The address line is sent first and the location line follows
                                    // it, so the two read as one report.
                                    Chat.SendPlayerConf(user, ipText);
                                    Chat.SendPlayerConf(user, ipInfo);
                                }
                            }
                            else
                            {
                                // The geolocation failure is reported to the caller, and the
                                // caller still receives the address line.
                                Eco.Welbeto.Errors.Error(user, cmd, "Geolocation data unavailable at this time. Only basic information delivered.");
                                Chat.SendPlayerConf(user, ipText);
                            }
                        }
                        else
                        {
                            // A local target produces three messages: the notice that details are
                            // disabled, the address line, and a line saying the user connects from
                            // a local address.
                            Chat.SendPlayerConf(user, "Detailed connection and IP info is disabled for local addresses pools.");
                            Chat.SendPlayerConf(user, ipText);
                            var txt = Textual.LocalizeFormat("User {0} connects from {1}local IP address{2}.", new string[] 
                                                                                        { userToCheck.UILink(), "<color=yellow>", Tags.End });
                            Chat.SendPlayerConf(user, txt);
                        }
                    }
                    else
                    { 
                        // With simple set, no lookup is made and only the address line is sent.
                        // The issuing user is looked up again by chat client name here.
                        Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), ipText);
                    }
                    // This ends the lambda only. The outer method completes once the awaited
                    // Task.Run finishes.
                    return;
                });
            }
            else
            {
                // This is reached only when ExtractIp returned null for an online target.
                Errors.ErrorUnableIp(chatClient,userToCheck, cmd);
            }
        }//end Ip


        /// <summary>
        /// Checks for player on the same IP address. Shared connections.
        /// </summary>
        /// <param name="chatClient"></param>
        [ChatSubCommand("ManagePlayer", "Checks for players logged in from the same IP Address", "ip-same", ChatAuthorizationLevel.Admin)]
        public static void SameIp(IChatClient chatClient)
        {
            // Each online user contributes one entry holding the ExtractIpRaw value and the user
            // id. That raw value is the key that GroupBy compares below.
            List<IpUser> usersIps = new List<IpUser>();
            UserManager.OnlineUsers.ForEach(u =>
            {
                usersIps.Add(new()
                {
                    IPAddress = Player.ExtractIpRaw(u),
                    UserId = u.Id
                });
            });

            // Only groups with more than one member survive. For example, if A and B share one
            // address and C has another, only the group holding A and B is kept.
            var grouped = usersIps.GroupBy(l => l.IPAddress).Where(g => g.Count() > 1);
            if (grouped.Any())
            {
                // The surviving groups are flattened back into single entries. GroupBy keeps
                // groups in order of first appearance, so users sharing an address sit next to
                // each other in the output; in the example above the list is A, B.
                var sameIpList = usersIps.GroupBy(l => l.IPAddress)
                    .Where(g => g.Count() > 1)
                    .SelectMany(group => group).ToList();
             
                List<string> formatted = new();
                if (!Player.CallerRCON(chatClient))
                {
                    if (sameIpList != null && sameIpList.Count > 0)
                    {
                        // In game the reply goes to the issuing user, found by chat client name.
                        var user = PlayerUtils.GetUser(chatClient.Name);
                        sameIpList.ForEach(u =>
                        {
                            // Each entry becomes the user's UI link followed by the address in
                            // brackets.
                            string ext = u.IPAddress.ToString();
                            var frm = $"{u.NameUILink} ({ext})";
                            formatted.Add(frm);
                        });
                        Chat.SendPlayerConf(user, Textual.LocalizeStr("Users sharing same IPs:"));
                        // All entries go on one space-separated line, for example "A (x) B (x)",
                        // right after the header message.
                        Chat.SendPlayerConf(user, string.Join(" ", formatted));
                    }
                }
                else
                {
                    //RCON Users don't have UILink support. This also runs only when people exist
                    sameIpList.ForEach(u => 
                    {
                        string ext = u.IPAddress.ToString();
                        // The same pairing is used for RCON, but with the plain user name in place
                        // of the link.
                        var frm = $"{u.Name} ({ext})";
                        formatted.Add(frm);
                    });
                    // RCON gets no header line, only the joined list.
                    Chat.SendRCONMsg(chatClient, string.Join(" ", formatted));
                }
            }
            else
            {
                // This message also covers an empty server: with no users there are no groups, so
                // Any is false.
                string noResult = Textual.LocalizeStr("There are no users who share same IPs.");
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), noResult);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, noResult);
                }
            }
        }//end SameIp

        /// <summary>
        /// Shows all known users and their IPS.
        /// </summary>
        /// <param name="chatClient"></param>
        [ChatSubCommand("ManagePlayer", "Lists all users and their IPs", "ip-list", ChatAuthorizationLevel.Admin)]
        public static void ListIp(IChatClient chatClient)
        {
            // If the online list is null or empty, an RCON caller gets a notice and the method
            // returns. An in-game caller continues to the code below.
            if (UserManager.OnlineUsers == null || !UserManager.OnlineUsers.Any())
            {
                var noUsers = Textual.LocalizeStr("No users are currently online.");
                if (Player.CallerRCON(chatClient))
                {
                    Chat.SendRCONMsg(chatClient, noUsers);
                    return;
                }
            }

            if(!Player.CallerRCON(chatClient))
            {
                // The info panel opens only if the issuing user is online. The third argument
                // combines a fixed prefix with the caller's name, so its value differs per caller.
                if (Player.IsOnline(PlayerUtils.GetUser(chatClient.Name)))
                {
                    PlayerUtils.GetUser(chatClient.Name).Player.OpenInfoPanel("Users and their IPs",
                            Data.GetPlayersIpsList(chatClient), "welbeto-IPList" + PlayerUtils.GetUser(chatClient.Name).Name);
                }
            }
            else
            {
                // RCON receives the text produced by Data.GetPlayersIpsList as a single message.
                Chat.SendRCONMsg(chatClient, Data.GetPlayersIpsList(chatClient));
            }
        }//end ListIp

      

        /// <summary>
        /// Shows online players of the server.
        /// </summary>
        /// <param name="chatClient"></param>
        [ChatSubCommand("ManagePlayer", "Shows users online players.", "Online", ChatAuthorizationLevel.User)]
        [SuppressMessage("", "CA1814")]
        public static void WelbetoOnline(IChatClient chatClient, string format = "v", int maxPerLine = 6)
        {
            var cmd = "online";
            string playerListStr = string.Empty;
            // The format argument must be exactly one character. Any other length returns at once,
            // with no reply to the caller.
            if (format.Length < 1 || format.Length > 1)
            {
                return;
            }
            // Only "v" or "h" is accepted, in either case. Any other letter also returns silently.
            if (!format.Equals("v", StringComparison.OrdinalIgnoreCase) && !format.Equals("h", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if ((UserManager.OnlineUsers != null && UserManager.OnlineUsers.Any()))
            {
                var onlinePlayersCount = UserManager.OnlineUsers.Count;
                var allPlayersCount = UserManager.Users.Count();
                // Offline is all known users minus those online. For example, 20 known users with
                // 3 online gives 17 offline.
                var offlinePlayersCount = allPlayersCount - onlinePlayersCount;

                if (!Player.CallerRCON(chatClient))
                {
                    var user = PlayerUtils.GetUser(chatClient.Name);
                    // Online users are ordered by Name and mapped to their marked-up names.
                    // ToHashSet then collapses any duplicate strings.
                    var uiListFormat = UserManager.OnlineUsers
                                                                    .OrderBy(y=>y.Name)
                                                                    .Select(x => x.MarkedUpName.ToString() ?? string.Empty)
                                                                    .ToHashSet();

                    // The "v" format puts one name per line using <br>. The "h" format passes the
                    // set and maxPerLine (default 6) to FormatMembersMaxPerLine.
                    playerListStr = format.Equals("v", StringComparison.OrdinalIgnoreCase) ? string.Join("<br>", uiListFormat) : FormatMembersMaxPerLine(uiListFormat, maxPerLine);
                    
                    StringBuilder sbInfoPanel = new StringBuilder();
                    // The panel is built in this order: a centred title, then the three counts on
                    // one centred line separated by double tabs, then an underlined heading, then
                    // the name list.
                    sbInfoPanel.Append("<align=center>" + Textual.LocalizeFormat("{0}Server Population{1}", new string[] { Tags.Size30Start, Tags.Size30End }) + "</align>");
                    sbInfoPanel.AppendLine("");
                    sbInfoPanel.AppendLine("");
                    sbInfoPanel.Append("<size=23><align=center>");
                    sbInfoPanel.Append(Textual.LocalizeFormat("Online Players: {0}", new string[] { Tags.YellowStart + onlinePlayersCount + Tags.End + '\t' + '\t' }));
                    sbInfoPanel.Append(Textual.LocalizeFormat("Offline Players: {0}", new string[] { Tags.RedStart + offlinePlayersCount + Tags.End + '\t' + '\t' }));
                    sbInfoPanel.Append(Textual.LocalizeFormat("All Players: {0}", new string[] { Tags.BlueStart + allPlayersCount + Tags.End }));
                    sbInfoPanel.Append("</size></align>");
                    sbInfoPanel.AppendLine("");
                    sbInfoPanel.AppendLine("");
                    sbInfoPanel.AppendLine(Textual.LocalizeFormat("{0}List of {1}online{2} players:{3}", 
                        new string[] { Tags.UStart, Tags.YellowStart, Tags.End, Tags.UEnd }));
                    sbInfoPanel.AppendLine("");
                    sbInfoPanel.AppendLine(playerListStr);

                    // The panel opens only if the caller is online. Its identifier is the caller's
                    // name followed by a fixed suffix.
                    if (Player.IsOnline(user))
                    {
                        user.Player.OpenInfoPanel(Textual.LocalizeStr("Online Players"), sbInfoPanel.ToString(), string.Concat(user.Name, "nidtoolbox"));
                    }
                }
                else
                {
                    //RCON has no support for UILinks
                    var rconListFormat = UserManager.OnlineUsers
                                                                    .OrderBy(y => y.Name)
                                                                    .Select(x => x.Name ?? string.Empty)
                                                                    .ToHashSet();

                    StringBuilder rconInfoPanel = new StringBuilder();

                    // For RCON, each count goes on its own line, followed by a blank line and the
                    // space-joined list of names.
                    rconInfoPanel.AppendLine(Textual.LocalizeFormat("Online Players: {0}", new string[] { onlinePlayersCount.ToString() }));
                    rconInfoPanel.AppendLine(Textual.LocalizeFormat("Offline Players: {0}", new string[] { offlinePlayersCount.ToString() }));
                    rconInfoPanel.AppendLine(Textual.LocalizeFormat("All Players: {0}", new string[] { allPlayersCount.ToString() }));
                    rconInfoPanel.AppendLine("");
                    rconInfoPanel.AppendLine(Textual.LocalizeFormat("List of online players: {0}", new string[] { string.Join(" ", rconListFormat) }));

                    Chat.SendRCONMsg(chatClient, rconInfoPanel.ToString());
                }
            }
            else
            {
                // This is reached when the online list is null or empty. The error goes back to
                // whichever kind of caller issued the command.
                var msg = Textual.LocalizeStr("Unable to obtain online users list.");
                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, response: msg);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, response: msg);
                }

            }
        }//end WelbetoOnline

        ///<summary>
        ///Sets displayed info in the player info tooltip.
        ///</summary>
        ///<param name="chatClient"></param>
        ///<param name="showIp"></param>
        ///<param name="showSteamId"></param>
        ///<param name="showSLGId"></param>
        [ChatSubCommand("ManagePlayer", "Sets player info tooltip options.", "tooltip-conf", ChatAuthorizationLevel.Admin)]
        public static void TooltipConf(IChatClient chatClient, bool showIp,  bool showSteamId, bool showSLGId)
        {
            // Every command in this file that writes or replaces Config takes configSaveLock. This
            // keeps one command's changes and save from interleaving with another's.
            lock (PlayerManagerDirector.configSaveLock)
            {
                // The command arguments arrive as ip, steam id, SLG id. Each is assigned to its
                // own flag here, even though the assignment lines are in a different order.
                PlayerManagerDirector.Config.ShowIPinTooltip = showIp;
                PlayerManagerDirector.Config.ShowSlgIdInTooltip = showSLGId;
                PlayerManagerDirector.Config.ShowSteamIdinTooltip = showSteamId;
                // The config is saved before the tooltip data is invalidated, so the new flags are
                // persisted before anything is rebuilt.
                PlayerManagerDirector.SaveConfig();

                var successMsg = Textual.LocalizeStr("Player info tooltip options changed.");
                // InvalidatePlayerInfo is called after every tooltip setting change in this file.
                Tooltips.InvalidatePlayerInfo();
                if (!Player.CallerRCON(chatClient))
                {
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), successMsg);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, successMsg);
                }
            }
        }//end TooltipConf

        /// <summary>
        /// Adds EM Group to the list of  allowed to see player info tooltip.
        /// </summary>
        /// <param name="chatClient"></param>
        /// <param name="groupName"></param>
        [ChatSubCommand("ManagePlayer", "Allows members of EM group to see player tooltip info.", "tooltip-grpAdd", ChatAuthorizationLevel.Admin)]
        public static void TooltipAddGrp(IChatClient chatClient, string groupName)
        {
            var cmd = "tooltip-grpAdd";
            // The name is trimmed so that spaces around the chat argument do not break the group
            // lookup.
            groupName = groupName.Trim();
            // GetEMGroup returns null when no group with this name exists. In that case the error
            // is sent and nothing changes.
            var emGroup = Data.GetEMGroup(groupName);

            if (emGroup == null)
            {
                var error = Textual.LocalizeStr("EM Group does not exist!");
                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, error);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, response: error);
                }
                return;
            }

            lock (PlayerManagerDirector.configSaveLock)
            {
                //No validation here as the hashset will only be populated with what group exists. Can only be valid.
                PlayerManagerDirector.Config.ShowTooltipInfoToGroups.Add(emGroup.GroupName);
                // Saving and invalidation happen only after the group's own GroupName has been
                // added, all while holding the config lock.
                PlayerManagerDirector.SaveConfig();
                Tooltips.InvalidatePlayerInfo();

                if (!Player.CallerRCON(chatClient))
                {
                    // The reply echoes the trimmed name the caller typed. For the in-game version
                    // it is wrapped in yellow tags.
                    var response = Textual.LocalizeFormat("{0} added to allowed tootip info groups.",
                        new string[] { Tags.YellowStart + groupName + Tags.End });
                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), response);
                }
                else
                {
                    var response = Textual.LocalizeFormat("{0} added to allowed tootip info groups.", new string[] { groupName });
                    Chat.SendRCONMsg(chatClient, response);
                }
            }

        }//end AddGrp

        /// <summary>
        /// Removes group to the list of allowed groups.
        /// </summary>
        /// <param name="chatClient"></param>
        /// <param name="groupName"></param>
        [ChatSubCommand("ManagePlayer", "Removes members of EM group from seeing player tooltip info.", "tooltip-grpDel", ChatAuthorizationLevel.Admin)]
        public static void TooltipDelGrp(IChatClient chatClient, string groupName)
        {
            // This name is used in the error messages for this command.
            var cmd = "tooltip-grpdel";
            groupName = groupName.Trim();
            // The presence test ignores case, so for example "admins" matches a stored "Admins".
            // When nothing matches, the caller gets an error and the config is left untouched.
            if (!PlayerManagerDirector.Config.ShowTooltipInfoToGroups.Any(x => x.Equals(groupName, StringComparison.OrdinalIgnoreCase)))
            {
                var error = Textual.LocalizeStr("This group is not on the allowed list. Nothing to delete.");

                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, error);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, error);
                }
                return;
            }

            lock(PlayerManagerDirector.configSaveLock)
            {
                // The removal passes the trimmed text as typed, then saves the config and
                // invalidates the tooltip data under the lock.
                PlayerManagerDirector.Config.ShowTooltipInfoToGroups.Remove(groupName);
                PlayerManagerDirector.SaveConfig();
                Tooltips.InvalidatePlayerInfo();

                if (!Player.CallerRCON(chatClient))
                {
                    var response = Textual.LocalizeFormat("{0} removed from allowed tootip info groups.",
                        new string[] { Tags.YellowStart + groupName + Tags.End });

                    Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), response);
                }
                else
                {
                    var response = Textual.LocalizeFormat("{0} removed from allowed tootip info groups.", new string[] { groupName });
                    Chat.SendRCONMsg(chatClient,response);
                }
            }
        }//end TooltipDelGroup

        /// <summary>
        /// Lists all EM Groups allowed to see tooltip info.
        /// </summary>
        /// <param name="chatClient"></param>
        [ChatSubCommand("ManagePlayer", "Lists EM Groups able to see player tooltip info.", "tooltip-grpLs", ChatAuthorizationLevel.Admin)]
        public static void TooltipGrpList(IChatClient chatClient)
        {
            var cmd = "tooltip-grpLs";
            // An empty allowed list produces an error instead of an empty listing, and the method
            // returns.
            if(PlayerManagerDirector.Config.ShowTooltipInfoToGroups.Count <= 0)
            {
                var err = Textual.LocalizeStr("Allowed groups list is empty.");

                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, response: err);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, response: err);
                }
                return;
            }
            // The group names are joined with commas after a localized label. The same text is
            // sent to both kinds of caller.
            var allowedText = Textual.LocalizeStr("Tooltip info groups") + ": " + string.Join(", ", PlayerManagerDirector.Config.ShowTooltipInfoToGroups);
           if (!Player.CallerRCON(chatClient))
            {
                Chat.SendPlayerConf(PlayerUtils.GetUser(chatClient.Name), allowedText);
            }
            else
            {
                Chat.SendRCONMsg(chatClient, allowedText);
            }
        }//end TooltipGrpList

        /// <summary>
        /// Reloads config file remaking the settings (as long as they are valid)
        /// </summary>
        /// <param name="chatClient"></param>
        [ChatSubCommand("ManagePlayer", "Reloads player manager config from the file.", "player-rl", ChatAuthorizationLevel.Admin)]
        public static void PlayerRl(IChatClient chatClient)
        {
            var cmd = "player-rl";
            // LoadConfig is called once here only to check the file. A null result means the file
            // is invalid, so the current Config stays in place.
            if(PlayerManagerDirector.LoadConfig() == null)
            {
                var err = Textual.LocalizeStr("Your configuration file contains errors, reload aborted.");
                if (!Player.CallerRCON(chatClient))
                {
                    Eco.Welbeto.Errors.Error(PlayerUtils.GetUser(chatClient.Name), cmd, response: err);
                }
                else
                {
                    Eco.Welbeto.Errors.SendRCONError(chatClient, cmd, err);
                }
                return;
            }

            lock(PlayerManagerDirector.configSaveLock)
            {
                // After the check passes, the file is loaded again inside the lock and that second
                // result replaces Config.
                PlayerManagerDirector.Config = PlayerManagerDirector.LoadConfig();
                var success = Textual.LocalizeStr("Configuration has been reloaded.");
                if(!Player.CallerRCON(chatClient))
                {
                    // In game, the success notice is delivered through SendWarning rather than
                    // SendPlayerConf.
                    Chat.SendWarning(PlayerUtils.GetUser(chatClient.Name), success);
                }
                else
                {
                    Chat.SendRCONMsg(chatClient, success);
                }
            }
        }

        /// <summary>
        /// Retreives IP GEO Location info
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns> IPLocation object or null</returns>
        private static async Task<IPLocation> RetrieveGeoInfoAsync(string ipAddress)
        {
            // This key is sent to the service as the key query parameter.
            var key = "YOUR_IPINFODB_API_KEY";

            // A new HttpClient is created for each lookup and disposed when the using block ends.
            using (var client = new HttpClient())
            {
                // The five-second timeout makes a slow service throw. The catch below turns that
                // into a null result.
                client.Timeout = TimeSpan.FromSeconds(5);
                // The configured service URL is combined with the key, the address and format=json
                // as query parameters.
                var uri = new Uri($"{PlayerManagerDirector.Config.IpGeolocationServiceUrl}?key={key}&ip={ipAddress}&format=json");

                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri))
                    {
                        // A missing response or missing content is logged to the console, and null
                        // is returned.
                        if (response == null || response.Content == null)
                        {
                            Errors.ErrorConsoleIpInfo();
                            return null;
                        }
                        using (HttpContent content = response.Content)
                        {
                            // The whole body is read as a string and deserialized into IPLocation.
                            // If the body is the JSON literal null, the method returns null.
                            var result = content.ReadAsStringAsync().Result;
                            return JsonConvert.DeserializeObject<IPLocation>(result);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, including a timeout, a network failure or unreadable JSON, is
                    // logged as a warning. The method then returns null, which Ip reports as
                    // geolocation being unavailable.
                    Textual.WriteLine("There was a problem getting detailed IP address information. Only basic info will be available.", true, Log.LogType.Warn);
                    return null;
                }
            }
        }

    }//end class
}//end namespace
