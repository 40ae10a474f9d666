// Stand-in of the Eco server's property (Eco.Gameplay.Property): deeds and the plots they claim.
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Auth;
using Eco.Gameplay.Players;
using Eco.Shared.Math;
using Eco.Shared.SharedTypes;

namespace Eco.Gameplay.Property
{
    public partial class Deed : IOwned, INamed
    {
        public string Name { get; set; }
        public IAlias Owners { get; set; }
        public AliasSet Accessors { get; } = new();
        public Residency Residency { get; } = new();
        public string MarkedUpName => Name;
    }

    public partial class Residency
    {
        public AliasSet Residents { get; } = new();
    }

    public partial class PropertyPlot : IOwned
    {
        public PlotPos Pos { get; set; }
        public Deed Deed { get; set; }
        public IAlias Owners => Deed?.Owners;
    }

    public static partial class PropertyManager
    {
        private static readonly Dictionary<PlotPos, PropertyPlot> plots = new();

        /// <summary>The claimed plot at the position, or null.</summary>
        public static PropertyPlot GetPlotFromPlotPos(PlotPos pos)
        {
            lock (plots) return plots.GetValueOrDefault(pos);
        }

        /// <summary>Stand-in only: the user's deed (made on the first claim, the user its owner and accessor) claims the plot.</summary>
        public static void Claim(PlotPos pos, User user)
        {
            lock (plots)
            {
                var deed = plots.Values.Select(p => p.Deed).FirstOrDefault(d => d.Owners == user) ?? new Deed { Name = $"{user.Name}'s Deed", Owners = user, Accessors = { Members = { user } } };
                plots[pos] = new PropertyPlot { Pos = pos, Deed = deed };
            }
        }
    }
}
