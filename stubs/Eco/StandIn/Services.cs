// Stand-in only: the services the Eco server registers at its start, before any mod runs.
using System.Runtime.CompilerServices;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.NewTooltip;
using Eco.Shared.IoC;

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
        }
    }
}
