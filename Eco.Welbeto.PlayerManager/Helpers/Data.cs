using System;
using System.Linq;
using Eco.Core.Utils;
using Eco.EM.Framework.Groups;
using Eco.EM.Framework.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Gameplay.Utils;
using Eco.Gameplay.Items;
using Eco.Welbeto.Entities;
using Eco.Welbeto.Helpers;
using Eco.Shared.Utils;
using System.Collections.Generic;
using System.Text;
using Player = Eco.Welbeto.Helpers.Player;


namespace Eco.Welbeto.PlayerManager.Helpers
{
    public static partial class Data
    {
        
        /// <summary>
        /// Built once, when the class loads, from every item in the "Skills" group, hidden ones
        /// included. All skill name lookups below search this list by DisplayName.
        /// </summary>
        public static readonly List<Item> allSkillsAsItem = 
            Item.AllItemsIncludingHidden
                .Where(i => i.Group == "Skills")
                .ToList();
        
        public static List<Type> allSkillsAsType = new List<Type>();

        public static List<Skill> allSkills = new();

        // Returns a user's skills
        public static HashSet<Skill> GetKnownSkills(User targetUser)
        {
            // Only skills with a Level above 0 count as known. The result is never null; it is an
            // empty set when nothing is known.
            var evolvingSkills = targetUser.Skillset.Skills.Where(s => s.Level > 0).ToHashSet();

            if (evolvingSkills != null && evolvingSkills.Any())
            {
                return  evolvingSkills;
            }
            
            return new HashSet<Skill>();
        }


        public static Talent GetTalent(Type talent)
        {
            // Linear scan of TalentManager.TypeToTalent. Yields null when no key equals the type.
            return TalentManager.TypeToTalent.FirstOrDefault(x => x.Key.Equals(talent)).Value;
        }


        // Return a formatted list of a user's talents
        public static string GetPlayerTalentsNamesUI(User targetUser)
        {
            // Returns null, not an empty string, when the user has no talents.
            if (targetUser.Talentset.Talents.Count > 0)
            {
                // A header row and two breaks, then one row and one break per talent, so 3 talents
                // give 3 + 2*3 = 9 entries.
                var talentsAListNLinks = new List<string>
                {
                    Format.TextDisplayColumn("<size=24>" + "<u>" + "Talent ID for commands" + "</u>" + "</size>", 5, "<size=24>" + "<u>" + "Talent display name" + "</u>" + "</size>", 1),
                    "<br>", "<br>"
                };

                for (var i = 0; i < targetUser.Talentset.Talents.Count; i++)
                {
                    var t = targetUser.Talentset.Talents[i];
                    talentsAListNLinks.Add(Format.TextColumnIdent(t.Name, 5, TalentManager.TypeToTalent.FirstOrDefault(a => a.Key == t).Value.TalentGroupType.UILink()));
                    talentsAListNLinks.Add("<br>");
                }

                if (talentsAListNLinks.Count == 0)
                {
                    return null;
                }

                return string.Concat(talentsAListNLinks);
            }

            return null;
        }


        // Returns a user's talent list
        public static string GetPlayerTalentsNames(User targetUser)
        {
            // Space-separated talent names, or null when there are none.
            if (targetUser.Talentset.Talents.Count > 0)
            {
                var returnList = new List<string>();

                targetUser.Talentset.Talents.ForEach(t => returnList.Add(t.Name));

                if (returnList.Count == 0)
                {
                    return null;
                }

                return string.Join(" ", returnList);
            }

            return null;
        }


        // Returns an HTML formated online player list, if IPs list request is made from the client. If RCON, a plain text list is returned
        public static string GetPlayersIpsList(IChatClient chatClient)
        {
            // Snapshot of the users online at this moment, taken before any formatting.
            var usersIps = new List<IpUser>();

            UserManager.OnlineUsers.ForEach(u => usersIps.Add(new IpUser() 
            { 
                IPAddress = Player.ExtractIpRaw(u), 
                UserId = u.Id 
            }));

            // In-game callers get a two-column table with name links. RCON callers get one "Name
            // IP" line per user.
            if (!Player.CallerRCON(chatClient))
            {
                var ipList = new List<string>
                {
                    Format.TextDisplayColumn("<size=24>" + "<u>" + "IP Address" + "</u>" + "</size>", 5, "<size=24>" + "<u>" + "Player's Name" + "</u>" + "</size>", 1),
                    "<br>", "<br>"
                };

                foreach (var u in usersIps)
                {
                    ipList.Add(Format.TextColumnIdent(u.IPAddress.ToString(), 4, u.NameUILink));
                    ipList.Add("<br>");
                }

                return string.Concat(ipList);
            }

            var st = new StringBuilder();

            usersIps.ForEach(u => st.AppendLine($"{u.Name} {u.IPAddress}"));

            return st.ToString();
        }


        // Retrieves the given user's talent asType
        public static Type GetUserTalent(User targetUser, string talentName)
        {
            // Case-insensitive substring match, so the first talent whose name contains talentName
            // wins. A short fragment can pick the first of several talents. Yields null when
            // nothing matches.
            return targetUser.Talentset.Talents
                .ToList()
                .FirstOrDefault(t => t.Name.Contains(talentName, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Only trims surrounding whitespace. Case is left as is, since the lookups compare without
        /// regard to case.
        /// </summary>
        public static string SanitizeSkillTalent(string name)
        {
            return name.Trim();
        }

        // Determines if target skill exists.
        public static bool ExistsSkill(string skillName)
        {
            // Case-insensitive substring match on DisplayName. For example, "outdoors" matches
            // every outdoorsman level.
            var skillAsItem = allSkillsAsItem.Find(s => s.DisplayName.ToString().Contains(skillName, StringComparison.OrdinalIgnoreCase));

            return skillAsItem is not null && skillAsItem.Type is not null;
        }


        /// <summary>
        /// An exact DisplayName match wins over the first substring match. Returns null when no
        /// skill name contains skillName.
        /// </summary>
        public static Type GetMatchSkillAsType(string skillName)
        {
            if (ExistsSkill(skillName))
            {
                var skillAsType = FindSkillAsType(skillName);

                if (skillAsType is not null)
                {
                    if (IsLiteralSkill(skillName))
                    {
                        skillAsType = GetLiteralSkillType(skillName);
                        return skillAsType;
                    }

                    return skillAsType;
                }

                return null;
            }

            return null;
        }


        // Returns the type of the first skill whose name contains the given skill name.
        public static Type FindSkillAsType(string skillName)
        {
            if (ExistsSkill(skillName))
            {
                // Takes the first match in allSkillsAsItem order, which may not be the intended
                // skill when several names contain skillName.
                return allSkillsAsItem.Find(s => s.DisplayName.ToString().Contains(skillName, StringComparison.OrdinalIgnoreCase))
                .Type;
            }

            return null;
        }


        // Returns the type of the skill whose name is an exact match of the given skill name.
        public static Type GetLiteralSkillType(string skill)
        {
            if(IsLiteralSkill(skill))
            {
                return allSkillsAsItem.FirstOrDefault(l => l.DisplayName.ToString().Equals(skill, StringComparison.OrdinalIgnoreCase)).Type;
            }

            return null;
        }


        // Returns a user's root skills. e.g. a root skill is a base profession such as CarpenterSkill, WoodWorkingSkill, LoggingSkill, etc
        public static List<Skill> GetRootSkills(Skillset skillset)
        {
            // Returns null, not an empty list, when there are no root skills.
            var rootSkills = skillset.Skills.Where(s => s.IsRoot).ToList();

            if (rootSkills.Count > 0)
            {
                return rootSkills;
            }

            return null;
        }


        public static bool IsRootSkill(Skill targetSkill)
        {
            if(targetSkill.IsRoot)
            {
                return true;
            }

            return false;
        }


        // Determines if given skill name is a multiple skill.
        //     i.e. outdoorsman will return true, because there are many outdoor
        //          skills like outdoorsmanlevel1 thru 5.
        public static bool IsMultipleSkill(string skill)
        {
            // True when more than one name contains the text. An exact match still counts, so a
            // name that prefixes others returns true.
            return allSkillsAsItem.FindAll(s => s.DisplayName.ToString().Contains(skill, StringComparison.OrdinalIgnoreCase)).Count > 1;
        }


        // Determines if given skill name is an exact match of a skill name.
        public static bool IsLiteralSkill(string skill)
        {
            return allSkillsAsItem.Any(i => i.DisplayName.ToString().Equals(skill, StringComparison.OrdinalIgnoreCase));
        }


        // Determines if given command is a multiple skill, but not a literal skill. e.g. outdoorsman, but not outdoorsmanlevel4.
        public static bool IsMultipleNotLiteralSkill(string skill)
        {
            var _isMultiple = IsMultipleSkill(skill);
            var _isLiteral = IsLiteralSkill(skill);

            return _isMultiple && !_isLiteral;
        }


        // Determines if user knows a skill using the skill-as-type; i.e. skill is of type WoodWorkingSkill
        public static bool IsSkillInSkillset(Type skill, Skillset skillset)
        {
            return skillset.Skills.Any(a => a.Type == skill);
        }


        // Determines if user knows target skill
        public static bool KnowsSkill(Skill targetSkill, Type targetSkillType, User targetUser)
        {
            // For skill trees that need a scroll, being in the skillset means known. Other skills
            // also need a Level above 0.
            if (SkillTree.SkillTreeFromSkill(targetSkillType).RequiresScroll)
            {
                return targetUser.Skillset[targetSkillType] is not null;
            }
            
            return targetUser.Skillset.Skills.FirstOrDefault(s => s.Type.Equals(targetSkill.Type)).Level > 0;
        }


        // Retrieves a skill if it is known
        public static Skill GetSkillInSkillSet(Type skill, Skillset skillset)
        {
            return skillset.Skills.FirstOrDefault(a => a.Type == skill);
        }
        

        // Changes user's specialty points (star points)
        public static void ChangeSpecPoints(int amount, User targetUser)
        {
            // Both SpecialtyPoints and XP are flagged as changed so client panels refresh.
            targetUser.UserXP.AddStars(amount);
            targetUser.Changed("SpecialtyPoints");
            targetUser.Changed("XP");
        }


        // Forces client side update of specialty points in the XP panel
        public static void UpdateSpecPoints(User targetUser)
        {
            // Adding then removing one leaves the count unchanged (for example 3 to 4 to 3), but
            // the property is assigned twice before the change flags.
            targetUser.UserXP.StarsAvailable += 1;
            targetUser.UserXP.StarsAvailable -= 1;
            targetUser.Changed("SpecialtyPoints");
            targetUser.Changed("XP");
        }


        // Gets the level of a skill
        public static int GetCurrentSkillLevel(Skill targetSkill)
        {
            return targetSkill.Level;
        }


        public static Skill GetSkillFromType(this Type skillAsType)
        {
            // Takes the skill from the type's skill tree rather than from any user's skillset.
            return SkillTree.SkillTreeFromSkill(skillAsType).StaticSkill;
        }


        // Resets the self improvement skill to level 1 with no experience
        public static void ResetSurvivalSkill(User targetUser)
        {
            // Looks the skill up by its Name. The level is set to 1 before the experience is
            // cleared.
            if (targetUser.Skillset.Skills.FirstOrDefault(x => x.Name == "SelfImprovementSkill") is not null)
            {
                targetUser.Skillset.Skills.FirstOrDefault(x => x.Name == "SelfImprovementSkill").ForceSetLevel(targetUser, 1);
                targetUser.Skillset.Skills.FirstOrDefault(x => x.Name == "SelfImprovementSkill").Experience = 0;
            }
        }


        public static void UpdateAllKnownSkillsViews(User targetUser)
        {
            var knownSkills = GetKnownSkills(targetUser);

            if (knownSkills == null) return;

            knownSkills.ForEach(skill => UpdateTargetSkillViews(targetUser, skill.Type));
        }


        // Update's on client, the current level of target skill
        public static void UpdateTargetSkillViews(User targetUser, Type targetSkill)
        {
            if (targetUser.Skillset.GetSkill(targetSkill) is not null)
            {
                targetUser.Skillset.PointsChanged(targetUser, targetUser.Skillset.GetSkill(targetSkill));
            }
        }


        // Resets the profession to level 0 and updates client views if no skill under it is learnt
        public static void UpdateProfession(User targetUser, SkillTree rootSkillTree)
        {
            // The profession is reset only when no non-root skill in this tree has a Level above
            // 0.
            if (!targetUser.Skillset.Skills.Any(sc => !sc.IsRoot && sc.RootSkillTree == rootSkillTree && sc.Level > 0))
            {
                targetUser.Skillset.GetSkill(rootSkillTree).ForceSetLevel(targetUser, 0);
                UpdateTargetSkillViews(targetUser, targetUser.Skillset.GetSkill(rootSkillTree).Type);
            }
        }


        // Updates professions on login, if a profession is learnt but no skill under it is. i.e. level 1 tree to 0 and client views
        public static void UpdateProfessionLogin(User targetUser)
        {
            // Returns early for a null user, a missing or empty skillset, or when no root skill is
            // above level 0.
            if(targetUser is null || targetUser.Skillset is null || targetUser.Skillset.Skills is null || targetUser.Skillset.Skills.Length == 0 ||
                !targetUser.Skillset.Skills.Any(s => s.IsRoot && s.Level > 0))
            {
                return;
            }

            foreach (Skill skill in targetUser.Skillset.Skills.Where(s => s.IsRoot && s.Level > 0))
            {
                // Each profession with no learnt skill below it is dropped to 0, and the change is
                // logged to the console.
                if(!targetUser.Skillset.Skills.Any(sc => !sc.IsRoot && sc.RootSkillTree == skill.RootSkillTree && sc.Level > 0))
                {
                    targetUser.Skillset.GetSkill(skill.RootSkillTree).ForceSetLevel(targetUser, 0);
                    UpdateTargetSkillViews(targetUser, targetUser.Skillset.GetSkill(skill.RootSkillTree).Type);

                    Textual.WriteLine(Textual.LocalizeFormat("Updated incorrect state of profession: {0} for player {1}. It had no learnt skills under it.", targetUser.Skillset.GetSkill(skill.RootSkillTree).DisplayName, targetUser.Name), true);
                }
            }
        }


        // Determines if any of the user's known skills requires a scroll
        public static bool AnyRequireScroll(User targetUser)
        {
            // Returns false when the user knows no skills.
            if (GetKnownSkills(targetUser).Any())
            {
                return GetKnownSkills(targetUser).Any(s => SkillTree.SkillTreeFromSkill(s.Type).RequiresScroll);
            }

            return false;
        }


        // Updates a skill, i.e. level 1 to Level 0, and client specialty views. 
        public static void ResetSkillLevel(User targetUser, Type targetSkill)
        {
            // If the skill is missing the reset is skipped, but OnSkillsChanged still fires.
            targetUser.Skillset.GetSkill(targetSkill)
                ?.ForceSetLevel(targetUser, 0);
            Skill.OnSkillsChanged.Invoke();
        }
        

        public static void ForceSkillLevel(User targetUser, Type targetSkill, int level)
        {
            // The skill is learnt first, and only then forced to the requested level.
            targetUser.Skillset.GetSkill(targetSkill).Learn(targetUser, true, false, true);
            targetUser.Skillset.GetSkill(targetSkill)
                ?.ForceSetLevel(targetUser, level);
            Skill.OnSkillsChanged.Invoke();
        }


        // Checks if the user has an id type for the Em group
        public static bool HasValidId(User targetUser, CoreConfig.UserIdType idType)
        {
            // An id needs more than one character here, so a one-character id is rejected.
            return idType switch
            {
                CoreConfig.UserIdType.Steam => targetUser.SteamId is not null && targetUser.SteamId.Length > 1,
                CoreConfig.UserIdType.SlgId => targetUser.SlgId is not null && targetUser.SlgId.Length > 1,
                _ => false,
            };
        }


        /// <summary>
        /// Any non-empty string passes, unlike HasValidId, which needs a length above 1.
        /// </summary>
        public static bool IsIdValid(this string id)
        {
            return id is not null && id.Length > 0;
        }


        // Checks if a user is a member of a given em group by looking up their access tokens-SteamId and SlgId. You must possess valid ids to enable this checking.
        public static bool IsMemberEMGroup(User targetUser, string groupName)
        {
            var validSteamId = HasValidId(targetUser, CoreConfig.UserIdType.Steam);
            var validSlgId = HasValidId(targetUser, CoreConfig.UserIdType.SlgId);

            // Group names are compared ignoring case, but ids must match exactly. A user matches
            // on Steam id or SLG id, each only when both sides hold a valid value.
            return GroupsManager.Data.Groups.ToHashSet().Any(g =>
                g.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase) 
                && g.GroupUsers.Any(gu => (validSteamId && IsIdValid(gu.SteamID) && gu.SteamID.Equals(targetUser.SteamId)) 
                || (validSlgId && IsIdValid(gu.SlgID) && gu.SlgID.Equals(targetUser.SlgId))));
        }


        // Checks if a user is a member of a any given em groups by looking up their access tokens-SteamId and SlgId. You must possess valid ids to enable this checking.
        public static bool IsMemberAnyEMGroup(this User targetUser, HashSet<string> groupNames)
        {
            var validSteamId = HasValidId(targetUser, CoreConfig.UserIdType.Steam);
            var validSlgId = HasValidId(targetUser, CoreConfig.UserIdType.SlgId);
            var groups = GroupsManager.Data.Groups.ToHashSet();

            // True when any listed group exists and the user belongs to it. An empty groupNames
            // gives false.
            return groupNames.Any(g => groups.Any(gr => gr.GroupName.Equals(g, StringComparison.OrdinalIgnoreCase) && IsMemberEMGroup(targetUser, g)));
        }


        public static bool EMGroupExists(string groupName)
        { 
            return GroupsManager.Data.Groups.Any(g => g.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Returns null when no group has that name, compared ignoring case.
        /// </summary>
        public static Group GetEMGroup(string groupName)
        {
            if (EMGroupExists(groupName))
            {
                return GroupsManager.Data.Groups.FirstOrDefault(g => g.GroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }
    }
}
