// Stand-in of the Eco server's civics (Eco.Gameplay.Civics, Eco.Gameplay.Civics.Laws, Eco.Gameplay.Settlements):
// the world setting on laws and login, law sections, settlements and their citizens. Laws themselves are not rebuilt.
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
