// Stand-in of the Eco server's skills and talents (Eco.Gameplay.Skills): skill kinds are the classes deriving from
// Skill in this stand-in; a user's skillset holds every skill that needs no scroll, and scroll skills once learnt.
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;

namespace Eco.Gameplay.Skills
{
    public abstract partial class Skill : Item
    {
        public static Action OnSkillsChanged = () => { };
        public static IEnumerable<Skill> AllSkills => Enumerable.Empty<Skill>();

        public override string Group => "Skills";
        public int Level { get; private set; }
        public float Experience { get; set; }
        /// <summary>A profession: the root of a skill tree.</summary>
        public virtual bool IsRoot => false;
        /// <summary>The profession this skill belongs to; null for a profession.</summary>
        public virtual Type Profession => null;
        public virtual bool RequiresScroll => false;
        protected virtual Type[] TalentGroupTypes => Type.EmptyTypes;

        public SkillTree RootSkillTree => SkillTree.SkillTreeFromSkill(Type).Root;
        public List<TalentGroup> Talents => TalentGroupTypes.Select(t => (TalentGroup)Activator.CreateInstance(t)).ToList();

        public void ForceSetLevel(User user, int level) => Level = level;
        public void Learn(User user, bool a, bool b, bool c) { }
        public void OnReset(User user) { }
        public bool IsDiscovered() => false;
    }

    public partial class SkillTree
    {
        private static readonly Dictionary<Type, SkillTree> trees = new();

        public Skill StaticSkill { get; private init; }
        public bool RequiresScroll => StaticSkill.RequiresScroll;
        public SkillTree Root => StaticSkill.IsRoot || StaticSkill.Profession == null ? this : SkillTreeFromSkill(StaticSkill.Profession);

        public static SkillTree SkillTreeFromSkill(Type skill)
        {
            lock (trees)
            {
                if (trees.TryGetValue(skill, out var tree)) return tree;
                var prototype = Item.AllItemsIncludingHidden.OfType<Skill>().FirstOrDefault(s => s.Type == skill);
                return prototype == null ? null : trees[skill] = new SkillTree { StaticSkill = prototype };
            }
        }
    }

    public partial class Skillset
    {
        private readonly List<Skill> skills = new();

        public Skillset() => Reset();

        public Skill[] Skills { get { lock (skills) return skills.ToArray(); } }
        /// <summary>Specialties learnt: skills of a profession above level 0.</summary>
        public int SpecialtyCount => Skills.Count(s => !s.IsRoot && s.Level > 0);
        public Skill this[Type type] => GetSkill(type);

        public Skill GetSkill(Type type) => Skills.FirstOrDefault(s => s.Type == type);
        public Skill GetSkill(SkillTree tree) => tree == null ? null : GetSkill(tree.StaticSkill.Type);

        public void LearnSkill(Type type)
        {
            lock (skills) if (!skills.Any(s => s.Type == type)) skills.Add((Skill)Activator.CreateInstance(type));
        }

        /// <summary>Back to the start: every skill that needs no scroll at level 0, scroll skills forgotten.</summary>
        public void Reset()
        {
            lock (skills) skills.Clear();
            foreach (var skill in Item.AllItemsIncludingHidden.OfType<Skill>().Where(s => !s.RequiresScroll)) LearnSkill(skill.Type);
        }

        public void Clear() { lock (skills) skills.Clear(); }

        /// <summary>Tell the game clients to redraw skills; nothing to show here.</summary>
        public void PointsChanged(User user, Skill skill) { }
        public void RefreshSkills() { }
        public void Changed(string property) { }
    }

    public partial class Talentset
    {
        /// <summary>The talent types the user picked.</summary>
        public List<Type> Talents { get; } = new();
        public bool HasTalent(Type talent) => Talents.Contains(talent);
        public void ClearTalent(Type talent) => Talents.Remove(talent);
        public void UnLearnTalent(Type talent) => Talents.Remove(talent);
        public void ClearTalents() => Talents.Clear();
        public void ResetAllTalents() => Talents.Clear();
    }

    /// <summary>A choice of talents offered at a skill level.</summary>
    public abstract partial class TalentGroup
    {
        public abstract IEnumerable<Type> Talents { get; }
    }

    public abstract partial class Talent
    {
        public abstract Type TalentGroupType { get; }
    }

    public static partial class TalentManager
    {
        private static Dictionary<Type, Talent> typeToTalent;

        /// <summary>Every talent kind (the classes deriving from Talent in this stand-in), by type.</summary>
        public static Dictionary<Type, Talent> TypeToTalent => typeToTalent ??= typeof(Talent).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(Talent)) && !t.IsAbstract).ToDictionary(t => t, t => (Talent)Activator.CreateInstance(t));
    }
}
