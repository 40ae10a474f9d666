// Stand-in of the Eco server's civics (Eco.Gameplay.Civics and below): elections, laws, titles, articles and
// district maps. The stand-in's world has none.
using Eco.Core.Controller;

namespace Eco.Gameplay.Civics
{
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
    public partial class Law : IController { }
}

namespace Eco.Gameplay.Civics.Titles
{
    public partial class Title : IController { }
}
