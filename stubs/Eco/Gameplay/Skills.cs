// Stand-in of the Eco server's skills (Eco.Gameplay.Skills): the members Chat Tags calls. The stand-in's world has none.
namespace Eco.Gameplay.Skills
{
    public partial class Skill
    {
        public static IEnumerable<Skill> AllSkills => Enumerable.Empty<Skill>();

        public bool IsDiscovered() => false;
    }
}
