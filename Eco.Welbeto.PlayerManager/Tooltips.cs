/*
 * Builds two tooltip parts for a User: identity details and the shops they own. It also provides
 * receivers that mark those parts dirty so the tooltip is rebuilt. The part names passed to
 * MarkTooltipPartDirty, "PlayerInfo" and "PlayerShopsInfo", are the same as the builder method
 * names. Both builders read flags from PlayerManagerDirector.Config, so Config must be loaded
 * before any tooltip is built. The Relays event hooks call the receivers here.
 */
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Controller;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.PlayerManager.Helpers;
using Eco.Shared.IoC;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Mods.TechTree;
using Eco.Gameplay.Aliases;
using Text = Eco.Shared.Utils.Text;

namespace Eco.Welbeto.PlayerManager
{

    #region login tooltip info for player
    [Eco.Gameplay.Systems.NewTooltip.TooltipLibraryFiles.TooltipLibrary]
    internal static class Tooltips
    {
        /// <summary>
        /// Returns empty unless callingUser belongs to one of the configured groups. Group names
        /// are matched without regard to case, following the set's comparer. Each enabled field
        /// adds one line.
        /// </summary>
        internal static LocString PlayerInfo(this User user, User callingUser)
        {
            if (callingUser.IsMemberAnyEMGroup(PlayerManagerDirector.Config.ShowTooltipInfoToGroups)) 
            {
                var sb = new LocStringBuilder();

                string internalString = "<color=#008080>Internal</color>";
                string offlineString = "<color=#008080>Offline</color>";

                if (PlayerManagerDirector.Config.ShowIPinTooltip) 
                {
                    // Online users show their extracted IP, or "Unknown" when no IP is found.
                    // Offline users show the teal Offline marker.
                    var ip = (Welbeto.Helpers.Player.IsOnline(user))? ($"{Welbeto.Helpers.Player.ExtractIp(user) ?? Welbeto.Helpers.Textual.LocalizeStr("Unknown")}") : offlineString;

                    // The account named DiscordLink, matched without case, always shows a teal N/A
                    // marker in place of an IP.
                    if(user.Name.Equals(("DiscordLink"), System.StringComparison.OrdinalIgnoreCase))
                    {
                        ip = "<color=#008080>N/A - Special User</color>";
                    }
                    // Only a real value becomes a yellow copy-to-clipboard entry. Offline and
                    // Special markers go in as plain text. An "Unknown" value still counts as real
                    // here.
                    if((ip != null) && ( ip.Length > 0) && ( !ip.Contains("Special")) && ( !ip.Contains("Offline")))
                    {
                        sb.AppendLineLoc($"{Text.CopyToClipBoard("IP Address", Text.Color("#FFFF00", ip), ip)}");
                    }else
                    {
                        sb.AppendLineNTStr("IP Address: " + ip);
                    }
                }

                if (PlayerManagerDirector.Config.ShowSteamIdinTooltip) 
                {
                    // An invalid SteamId becomes empty. The line then shows the Internal marker,
                    // which is also shown for any name that contains "Discord".
                    string su = (user.SteamId.IsIdValid()) ? user.SteamId : string.Empty ;
                    if((su != null) && ( su.Length > 0) && ( !user.Name.Contains("Discord") ) )
                    {
                        sb.AppendLineLoc($"{Text.CopyToClipBoard("Steam ID", Text.Color("#FFFF00", su), su)}");
                    }else
                    {
                        sb.AppendLineNTStr("Steam ID: " + internalString);
                    }
                    
                }

                if (PlayerManagerDirector.Config.ShowSlgIdInTooltip) 
                {
                    // Uses the same rule as the Steam ID line, applied to SlgId.
                    string su = (user.SlgId.IsIdValid()) ? user.SlgId : string.Empty ;
                    if((su != null) && ( su.Length > 0) && ( !user.Name.Contains("Discord") ) )
                    {
                        sb.AppendLineLoc($"{Text.CopyToClipBoard("Slg ID", Text.Color("#FFFF00", su), su)}");
                    }else
                    {
                        sb.AppendLineNTStr("Slg ID: " + internalString);
                    }
                }

                // If the caller qualifies but every flag is off, the builder is empty and
                // LocString.Empty is returned.
                return sb.ToLocString().Length > 0 ? sb.ToLocString() : LocString.Empty;
            }
            return LocString.Empty;
        }

        /// <summary>
        /// Lists the user's enabled shops as a foldout under a "Shops" section. Returns empty when
        /// the flag is off or the user has no enabled shops.
        /// </summary>
        internal static LocString PlayerShopsInfo(this User user)
        {
            if(!PlayerManagerDirector.Config.ShowShopsInTooltip)
            {
                return LocString.Empty;
            }

            List<LocString> shopInfo = new();
            //Get all storeObjects that the player owns effective, and add to a list.
            var objs = NetObjectManager.Default.GetNetObjectsOfType<StoreObject>().Where(s => s.Owners == user && s.Enabled).ToHashSet();

            // An empty set means the user has no enabled shops, so no section is shown.
            if(objs == null || !objs.Any())
            {
                return LocString.Empty;
            }

            foreach(var shop in objs)
            {
                // Each entry reads "<shop link> at <position link>", with the two links in
                // different colors.
                shopInfo.Add(Localizer.Do($"{Text.Color("30ECB9", shop.UILink())} at {Text.Color("3E7EEC", shop.Position.UILink())}"));
            }
            if(!shopInfo.Any())
            {
                return Textual.Localize("");
            }

            return new TooltipSection(Textual.Localize("Shops"), shopInfo.FoldoutListLoc("shop"));
        }


        /// <summary>
        /// Receiver for a pre-registered event.
        /// These events will trigger a update when a shops relevant property (our watched ones) changes.
        /// </summary>
        /// <param name="obj"></param>
        internal static void StoreObjectReceiverUpdateTooltip(object obj)
        {
            // Any null or non-StoreObject argument is ignored. World-object removal hands every
            // removed object to this method.
            if((obj == null) || (!(obj is StoreObject))) return;
            // OneUser picks a single user from the Owners. If it yields none, no tooltip is marked
            // dirty.
            var owner = ((obj as StoreObject).Owners).OneUser();
            if(owner == null) return;

            ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerShopsInfo", null, owner as IController);
        }

        internal static void InvalidatePlayerInfo(string group, string playername)
        {
            // Fires when one player is added to or removed from a group. Names that match no user
            // are ignored.
            var player = UserManager.FindUserByName(playername);
            if(player == null) {return;}
            ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerInfo", null, player as IController);
        }

        /// <summary>
        /// Group creation and deletion can change visibility for anyone, so PlayerInfo is marked
        /// dirty for every user.
        /// </summary>
        internal static void InvalidatePlayerInfo()
        {
            foreach(User user in UserManager.Users)
            { ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerInfo", null, user as IController); }
        }

        /// <summary>
        /// Does the same as the parameterless overload. The group name is not used, and every
        /// user's PlayerInfo is invalidated.
        /// </summary>
        internal static void InvalidatePlayerInfo(string groupName)
        {
            foreach(User user in UserManager.Users)
            { ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerInfo", null, user as IController); }
        }
    }
    #endregion
}
