// Stand-in of the Eco server's players (Eco.Gameplay.Players): what the Rules module asks of a user and shows a
// player; links to users (Eco.Gameplay.Systems.TextLinks).
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Items;
using Eco.Shared.Localization;

namespace Eco.Gameplay.Players
{
    public partial class User : IAlias
    {
        public bool DevToolSelected { get; set; }
        public Inventory Inventory { get; } = new();
        public bool ContainsExactAlias(IAlias alias) => alias == this;
    }

    public partial class Player
    {
        public void OkBox(LocString text) => StandIn.Out.Show(User.Name, "ok box", text);
        public void Error(LocString text) => StandIn.Out.Show(User.Name, "error", text);
    }
}
