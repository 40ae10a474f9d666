using Eco.EM.Framework.Groups;
using Eco.Welbeto.Entities;
using System.Collections.Generic;
using System.IO;
using static Eco.Welbeto.Rules.Entities;

namespace Eco.Welbeto.Rules
{
    public class Config : IGroupAuthorizable
    {
        public const string moduleName = "Server Rules";
        public const string configFileName = "ServerRules";
        public const string configFileType = ".json";
        public const string txtConfirmFileName = "RulesConfirmMessage";
        public const string txtDenyFileName = "RulesDenyMessage";
        public const string txtNotificationFileName = "RulesNotification";
        public const string txtRulesFileName = "Rules";
        public const string txtConfirmFileType = ".txt";
        public const string txtRulesFileType = ".txt";
        public const string txtDenyFileType = ".txt";
        public const string txtNotificationFileType = ".txt";
        public const string configAcceptancesFileName = "AcceptanceStorage";
        public const string configAcceptancesFileType = ".json";

        public static readonly string configFullName = $"{configFileName}{configFileType}";
        public static readonly string txtConfirmFullName = $"{txtConfirmFileName}{txtConfirmFileType}";
        public static readonly string txtDenyFullName = $"{txtDenyFileName}{txtDenyFileType}";
        public static readonly string txtNotificationFullName = $"{txtNotificationFileName}{txtNotificationFileType}";
        public static readonly string txtRulesFullName = $"{txtRulesFileName}{txtRulesFileType}";
        public static readonly string configAcceptancesFullName = $"{configAcceptancesFileName}{configAcceptancesFileType}";

        public static readonly string configFullNamePath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}{configFullName}";
        public static readonly string confirmFullNamePath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}{txtConfirmFullName}";
        public static readonly string rulesFullNamePath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}{txtRulesFullName}";
        public static readonly string rulesDenyFullNamePath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}{txtDenyFullName}";
        public static readonly string rulesNotificationFullNamePath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}{txtNotificationFullName}";
        public static readonly string configAcceptancesPath = $"{Defaults.configsPath}{Path.DirectorySeparatorChar}Internal";
        public static readonly string configAcceptancesFullPath = $"{Config.configAcceptancesPath}{Path.DirectorySeparatorChar}{Config.configAcceptancesFullName}";

        public static List<TextualResource> textualResourcesList = new List<TextualResource>
        {
            new TextualResource
                {
                    NameFullPath = Config.confirmFullNamePath,
                    Resource = Eco.Welbeto.Rules.Properties.Resources.RulesConfirmMessage,
                    Id = TextualType.confirm,
                    ShortName = Config.txtConfirmFileName
                },
            new TextualResource
            {
                NameFullPath = Config.rulesFullNamePath,
                Resource = Eco.Welbeto.Rules.Properties.Resources.Rules,
                Id = TextualType.rules,
                ShortName = Config.txtRulesFileName,
            },
            new TextualResource
                {
                    NameFullPath = Config.rulesDenyFullNamePath,
                    Resource = Eco.Welbeto.Rules.Properties.Resources.RulesDenyMessage,
                    Id = TextualType.deny,
                    ShortName = Config.txtDenyFileName
                },
            new TextualResource
                {
                    NameFullPath = Config.rulesNotificationFullNamePath,
                    Resource = Eco.Welbeto.Rules.Properties.Resources.RulesNotification,
                    Id = TextualType.notification,
                    ShortName = Config.txtNotificationFileName
                },
        };

        public static readonly List<System.Type> blockables = new List<System.Type> { typeof(Eco.Gameplay.GameActions.ChopTree), typeof(Eco.Gameplay.GameActions.DigOrMine), typeof(Eco.Gameplay.GameActions.DropOrPickupGarbage), typeof(Eco.Gameplay.GameActions.ClaimOrUnclaimProperty) };
        public static readonly List<string> blockablesStrings = new List<string> { "chopping", "mining", "littering", "claiming"};

        public string Info1 { get; set; } = "WelbetoToolbox Light: Rules settings.";
        public bool RulesEnabled { get; set; } = true;
        public bool PreventClaiming { get; set; }
        public bool PreventChopping { get; set; }
        public bool PreventMining { get; set; }
        public bool PreventLittering { get; set; }
        public bool AllowStarterCamp { get; set; } = true;
        public string Password { get; set; } = "someSecretPassword";
        public string RulesWindowTitle { get; set; } = "Server Rules";
        public bool PasswordEnabled { get; set; }
        public bool InformEveryone { get; set; }

        public static readonly object configSaveLock = new();

        public string Identifier => "WelbetoToolbox-Rules";

        public bool BlackListed { get; set; }

        public bool Permit(SimpleGroupUser user)
        {
            return true;
        }
    }

    public class Entities
    {
        public class TextualResource
        {
            public string NameFullPath { get; set; }
            public string Resource { get; set; }
            public TextualType Id { get; set; }
            public string ShortName { get; set; }
        }
        public class AcceptanceStorage
        {
            public string Info = "Please do not edit this internal file. It stores rules acceptances data.";
            public List<Member> ListMembers { get; set; } = new List<Member>();
        }
        public enum TextualType
        {
            rules,
            confirm,
            deny,
            notification,
        }
    }
}
