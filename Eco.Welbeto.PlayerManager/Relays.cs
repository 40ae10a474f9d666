/*
 * Hooks game events so that the Player Manager tooltip parts are marked dirty whenever their
 * content may have changed. OnInit covers login, logout, removal of world objects and changes to
 * group membership. TooltipEventsSubscriptions watches shop properties.
 * PlayerManagerDirector.Initialize calls OnInit first and TooltipEventsSubscriptions second. Each
 * handler forwards to Tooltips, or marks the "PlayerInfo" part directly.
 */
using Eco.Core.Properties;
using System;
using Eco.Gameplay.Players;
using Eco.Core.Controller;
using Eco.Core.Utils;
using Eco.Welbeto.PlayerManager.Helpers;
using Eco.Shared.IoC;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Gameplay.Objects;
using Eco.Mods.TechTree;
using Eco.EM.Framework.Groups;
using Eco.Welbeto.Helpers;

namespace Eco.Welbeto.PlayerManager
{
    internal class Relays
    {
        public static void OnInit()
        {
            try 
            {
                // Login and logout are each registered in their own try block. If one registration
                // fails, it is logged to the console and the other still runs.
                UserManager.OnUserLoggedIn.Add((currentLoggingUser) =>
                {
                    // onLoginEvent
                    Data.UpdateProfessionLogin(currentLoggingUser);
                    // Online state controls the IP line in PlayerInfo, so the part is marked dirty
                    // right after the profession data is updated.
                    ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerInfo", null, currentLoggingUser as IController);
                });
            }
            catch(Exception exc)
            {
                Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("Unable to register OnLogin routines."),exc.Message);
            }

            try
            {
                UserManager.OnUserLoggedOut.Add((currentLoggingUser) => 
                {
                    ServiceHolder<ITooltipSubscriptions>.Obj.MarkTooltipPartDirty("PlayerInfo", null, currentLoggingUser as IController);
                });
            }
            catch(Exception exc)
            {
                Welbeto.Errors.ErrorConsole(Textual.LocalizeStr("Unable to register OnLogOut routines."), exc.Message);
            }
            WorldObjectManager.WorldObjectRemovedEvent.Add((parent) => { Tooltips.StoreObjectReceiverUpdateTooltip(parent); });
            // Group membership decides who may see PlayerInfo, through ShowTooltipInfoToGroups.
            // Every add, remove, create or delete therefore invalidates it. Each event binds to
            // whichever InvalidatePlayerInfo overload fits its delegate.
            Group.PlayerAdded += Tooltips.InvalidatePlayerInfo;
            Group.PlayerRemoved += Tooltips.InvalidatePlayerInfo;
            GroupsData.GroupCreated += Tooltips.InvalidatePlayerInfo;
            GroupsData.GroupDeleted += Tooltips.InvalidatePlayerInfo;
        }

        internal static void TooltipEventsSubscriptions()
        {
            // PlayerShopsInfo lists only enabled shops, under their names. Watching Enabled and
            // Name on every StoreObject keeps the owner's shop list current.
            ChangeWatcher.WatchPropOnAllInstances(null, typeof(StoreObject), nameof(StoreObject.Enabled),(parent, _) => { Tooltips.StoreObjectReceiverUpdateTooltip(parent);});
            ChangeWatcher.WatchPropOnAllInstances(null, typeof(StoreObject), nameof(StoreObject.Name),(parent, _) => { Tooltips.StoreObjectReceiverUpdateTooltip(parent);});
        }
    }
}
