// Stand-in of the Eco server's civics (Eco.Gameplay.Civics and below, Eco.Gameplay.Settlements): the world setting on
// laws and login, law sections, settlements and their citizens; the stand-in's world has no elections, laws or titles.
using Eco.Core.Controller;
using Eco.Gameplay.Civics.Laws;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;

namespace Eco.Gameplay.Civics
{
    public partial class CivicsPlugin
    {
        public CivicsConfig Config { get; } = new();
    }

    public partial class CivicsConfig
    {
        /// <summary>The world setting that lets laws prevent a login (off unless set).</summary>
        public bool AllowLawsToPreventLoginOrPlay { get; set; }
    }

    public partial class CivicsData
    {
        public static CivicsData Obj { get; } = new();

        public List<Elections.ElectionProcess> ElectionProcesses { get; } = new();
        public List<Elections.Election> Election { get; } = new();
        public List<Laws.Law> Laws { get; } = new();
        public List<CivicArticle> CivicArticles { get; } = new();
        public List<DistrictMap> DistrictMaps { get; } = new();
    }

    public partial class CivicArticle : IController { }

    public partial class DistrictMap : IController { }
}

namespace Eco.Gameplay.Civics.Elections
{
    public partial class ElectionProcess : IController { }

    public partial class Election : IController { }
}

namespace Eco.Gameplay.Civics.Laws
{
    /// <summary>A clause of a law.</summary>
    public partial class LawSection { }

    /// <summary>An action that decides for itself whether a law may prevent it.</summary>
    public interface IDynamicPreventability
    {
        Result CanPrevent(LawSection section);
    }

    public partial class Law : IController { }
}

namespace Eco.Gameplay.Civics.Titles
{
    public partial class Title : IController { }
}

namespace Eco.Gameplay.Settlements
{
    public partial class Settlement
    {
        public string Name { get; set; }
        public List<User> Citizens { get; } = new();
        public override string ToString() => Name;
    }

    public partial class SettlementPlugin
    {
        public bool SettlementSystemEnabled { get; set; } = true;
    }
}
