// Stand-in of the Eco server's players (Eco.Gameplay.Players): a user's body (stomach, skills, talents, stars,
// inventory, place in the world), what they are shown in windows, and users as owners (Eco.Gameplay.Aliases).
using System.Numerics;
using Quaternion = Eco.Shared.Math.Quaternion;
using Eco.Core.Utils;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Items;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;

namespace Eco.Gameplay.Players
{
    public partial class User : IAlias
    {
        public Skillset Skillset { get; } = new();
        public Talentset Talentset { get; } = new();
        public UserXP UserXP { get; } = new();
        public Inventory Inventory { get; } = new();
        /// <summary>Where the user stands: a new user appears at the stand-in's spawn point.</summary>
        public Vector3 Position { get; set; } = new(10, 60, 10);
        public Quaternion Rotation { get; set; }
        public int SpecialtyPoints => UserXP.StarsAvailable;
        public float XP => UserXP.XP;
        public IEnumerable<Skill> Skills => Skillset.Skills;

        /// <summary>Tells the game clients that a property changed; nothing to show here.</summary>
        public void Changed(string property) { }

        public bool ContainsUser(User user) => user == this;
        public User OneUser() => this;
    }

    public partial class Player
    {
        public Client Client => User.Client;

        public void LargeInfoBox(LocString title, LocString text) => StandIn.Out.Show(User.Name, $"info box \"{title}\"", text);
        public void OkBox(LocString text) => StandIn.Out.Show(User.Name, "ok box", text);
        public Task OkBoxAwaitable(LocString text)
        {
            OkBox(text);
            return Task.CompletedTask;
        }
    }

    public static partial class UserManager
    {
        public static ThreadSafeAction<User> OnPlayerSkillsChanged { get; } = new();
        public static ThreadSafeAction<User> OnPlayerDefaultsChanged { get; } = new();
    }

    /// <summary>Stars: specialty points free to spend and earned in all, and experience.</summary>
    public partial class UserXP
    {
        public int StarsAvailable { get; set; } = 1;
        public int TotalStarsEarned { get; set; }
        public float XP { get; set; }
        public void AddStars(int amount) => StarsAvailable += amount;
        public void AddExperience(float amount) => XP += amount;
    }
}
