// Stand-in only: the services the Eco server registers at its start, before any mod runs, and how a command
// argument naming a net object by its id ("7" or "#7") stands for the object the player targets.
using System.Runtime.CompilerServices;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Shared.IoC;
using Eco.Shared.Networking;

namespace Eco.StandIn
{
    internal static class Services
    {
#pragma warning disable CA2255 // the server's own start, which runs before any mod
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            ServiceHolder<IUserMarkUpService>.Obj = new UserMarkUpService();
            ServiceHolder<ITooltipSubscriptions>.Obj = new TooltipSubscriptions();
            ServiceHolder<IWorldObjectManager>.Obj = new WorldObjectManager();
            ChatCommands.Converters[typeof(INetObject)] = (_, text) => NetObjectManager.Default.All.FirstOrDefault(o => o.ID.ToString() == text.TrimStart('#'));
        }
    }
}
