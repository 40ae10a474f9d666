// Stand-in of the Eco server's players (Eco.Gameplay.Players): where a user stands, and a user as the owner
// (alias) of property.
using System.Numerics;
using Eco.Gameplay.Aliases;

namespace Eco.Gameplay.Players
{
    public partial class User : IAlias
    {
        public Vector3 Position { get; set; }

        public User OneUser() => this;
    }
}
