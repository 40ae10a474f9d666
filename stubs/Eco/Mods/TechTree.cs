// Stand-in of the Eco game's content (Eco.Mods.TechTree), invented for this stand-in: foods, two professions with their
// skills and talents, stores, logs, the starter camp, and smelting tailings (dry and wet) as blocks and as items.
using Eco.Core.Properties;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;
using Eco.World.Blocks;

namespace Eco.Mods.TechTree
{
    public class BerriesItem : FoodItem { public override LocString DisplayName => new("Berries"); public override float Calories => 150; public override float NutrientTotal => 8; }
    public class BreadItem : FoodItem { public override LocString DisplayName => new("Bread"); public override float Calories => 600; public override float NutrientTotal => 24; }
    public class FriedFishItem : FoodItem { public override LocString DisplayName => new("Fried Fish"); public override float Calories => 800; public override float NutrientTotal => 30; }
    public class MeatStewItem : FoodItem { public override LocString DisplayName => new("Meat Stew"); public override float Calories => 1400; public override float NutrientTotal => 45; }
    public class VegetableSoupItem : FoodItem { public override LocString DisplayName => new("Vegetable Soup"); public override float Calories => 1200; public override float NutrientTotal => 40; }

    public class FarmerSkill : Skill { public override LocString DisplayName => new("Farmer"); public override bool IsRoot => true; }
    public class FarmingSkill : Skill { public override LocString DisplayName => new("Farming"); public override Type Profession => typeof(FarmerSkill); protected override Type[] TalentGroupTypes => [typeof(FarmingLuckyTalentGroup)]; }
    public class GatheringSkill : Skill { public override LocString DisplayName => new("Gathering"); public override Type Profession => typeof(FarmerSkill); }
    public class SmithSkill : Skill { public override LocString DisplayName => new("Smith"); public override bool IsRoot => true; }
    public class MiningSkill : Skill { public override LocString DisplayName => new("Mining"); public override Type Profession => typeof(SmithSkill); public override bool RequiresScroll => true; protected override Type[] TalentGroupTypes => [typeof(MiningDeepTalentGroup)]; }
    public class SmeltingSkill : Skill { public override LocString DisplayName => new("Smelting"); public override Type Profession => typeof(SmithSkill); public override bool RequiresScroll => true; }

    public class FarmingLuckyTalentGroup : TalentGroup { public override IEnumerable<Type> Talents => [typeof(FarmingLuckyTalent)]; }
    public class FarmingLuckyTalent : Talent { public override Type TalentGroupType => typeof(FarmingLuckyTalentGroup); }
    public class MiningDeepTalentGroup : TalentGroup { public override IEnumerable<Type> Talents => [typeof(MiningDeepTalent)]; }
    public class MiningDeepTalent : Talent { public override Type TalentGroupType => typeof(MiningDeepTalentGroup); }

    /// <summary>A store: owned, named, open (enabled) or closed.</summary>
    public partial class StoreObject : WorldObject
    {
        private bool enabled = true;

        public bool Enabled
        {
            get => enabled;
            set { enabled = value; ChangeWatcher.Changed(this, nameof(Enabled), value); }
        }
    }

    public partial class LogItem : Item { }
    public partial class StarterCampItem : Item { }

    public partial class TailingsBlock : Block { }
    public partial class WetTailingsBlock : Block { }
    public partial class TailingsItem : Item { }
    public partial class WetTailingsItem : Item { }
}
