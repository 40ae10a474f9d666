/*
 * Holds the chat-tag module's constants and the settings object that is stored as ChatTags.json
 * under the configs path. Static fields give the reserved tag names, a default Admin tag and the
 * full config path. Instance properties carry the guide text, the display options and the
 * thread-safe PlayerTags list that the Logic code changes and saves. Permit returns true whatever
 * user it is given, so every user passes this group authorization check.
 */
using Eco.Core.Utils;
using Eco.EM.Framework.Groups;
using Eco.Welbeto.ChatTags.Entities;
using Eco.Welbeto.ChatTags.Helpers;
using static Eco.Welbeto.ChatTags.ChatTagsDirector;

namespace Eco.Welbeto.ChatTags
{
    public class Config : IGroupAuthorizable
    {
        #region  declarations
        internal const string moduleFullName = "Eco.Welbeto.ChatTags";
        internal const string moduleName = "Chat Tags";
        internal const string configFileName = "ChatTags";
        internal const string configFileType = ".json";

        public string Identifier
        {
            get
            {
                return "WelbetoToolbox-ChatTags";
            }
        }

        public bool Permit(SimpleGroupUser user) { return true; }

        /// <summary>
        /// Reserved names; Logic's AddSaveTag and RemoveSaveTag also skip these two names,
        /// comparing them case-insensitively.
        /// </summary>
        internal static readonly List<string> restrictedTagNames = new List<string>() { "admin", "default" };

        /// <summary>
        /// A single default tag named Admin, typed as EMGroup rather than Manual.
        /// </summary>
        internal static readonly List<ChatTag> defaultTags = new List<ChatTag>() { new ChatTag { TagName = "Admin", Type = TagType.EMGroup } };

        internal static readonly string configFullName = configFileName + configFileType;
        /// <summary>
        /// Built from the two constants, so ChatTags plus .json gives ChatTags.json, joined to the
        /// configs directory with the platform's separator character.
        /// </summary>
        internal static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;

        public enum TagStringType
        {
            Objectives,
            Tooltip,
            ChatString,
            UI
        }

        internal enum TagUpdateType
        {
            Add,
            Remove
        }

        public enum TagType
        {
            Manual,
            EMGroup
        }
        #endregion

        #region  guide info fields

        public string Info1 { get; set; } = "WelbetoToolbox Light: ChatTags settings.";
        public string Info2 { get; set; } = "You can edit color, priority and visibility options manually.";
        public string Info3 { get; set; } = "Membership and Ids should only be ever changed by in-game commands," + " to avoid load errors or misstypes.";
        public string Info4 { get; set; } = "Membership of EMGroup tag type is exposed here for reference only. This property updates automatically.";
        public string Info5 { get; set; } = "---------------------------------------------------------------------------------------------------------";
        #endregion

        #region Configurable settings fields

        public string OnDutyTag { get; set; } = "Admin";
        public string TooltipTagSeparator { get; set; } = ", ";

        public bool SelfAssignableTagsEnabled { get; set; } = false;

        public bool GloballyDisableAdminTag { get; set; } // Enable if want to globally disable admin tag.
        
        public bool SpaceBetweenTagAndNameChat { get; set; } = false; // Enable if want a space between tag and username in chat.
        public bool SpaceBetweenTagAndNameUI { get; set; } = false; // Enable if want a space between tag and username in nametags.

        public bool ThickenFontInTooltips { get; set; } = true; // Enable if want a tags show up bolded in tooltips.
        public bool BlackListed { get; set; }

        /// <summary>
        /// Holds every tag together with its membership; Logic adds to and removes from this list
        /// under configSaveLocker before saving, and UpdateSaveTags walks it to sync hidden
        /// members.
        /// </summary>
        public ThreadSafeList<ChatTag> PlayerTags { get; set; } = new ThreadSafeList<ChatTag> { };
        #endregion
    }
}
