#nullable disable
using System.ComponentModel;
using System;
using System.IO;
using Eco.EM.Framework.Groups;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Eco.Welbeto.PlayerManager
{
    /// <summary>
    /// Settings for the player manager, kept in PlayerManager.json under Defaults.configsPath: the
    /// path is configsPath, the directory separator, then the file name. The getter-only Identifier
    /// is written when saving, but Json.NET never reads it back from the file.
    /// </summary>
    public class Config : IGroupAuthorizable
    {
        /// <summary>
        /// Array of PlayerManager Popup Options.
        /// </summary>
        public static readonly string[] popUpTypes = new string[]{"Typical", "OK", "Off"};
        /// <summary>
        /// Array of PlayerManager Chat Options.
        /// </summary>
        public static readonly string[] chatTagTypes = new string[]{"Notification", "General"};
        /// <summary>
        /// Name of the module.
        /// </summary>
        public const string moduleName = "PlayerManager";
        /// <summary>
        /// Name of this configuration file.
        /// </summary>
        public const string configFileName = "PlayerManager";
        /// <summary>
        /// Type of this configuration file.
        /// </summary>
        public const string configFileType = ".json";
        /// <summary>
        /// Name of the complete configuration file.
        /// </summary>
        /// <remarks>
        /// Name of the configuration file with file extension.
        /// </remarks>
        public static readonly string configFullName = configFileName + configFileType;
        /// <summary>
        /// The full path to this configuration file.
        /// </summary>
        public static readonly string configFullNamePath = Defaults.configsPath + Path.DirectorySeparatorChar + configFullName;

        /// <summary>
        /// Text-only entry. Its DescriptionAttribute holds the help text and its value is a fixed
        /// sentence.
        /// </summary>
        [DescriptionAttribute("WelbetoToolbox: Player Manager Settings."
           + "<br><br>This is a placehold more configuration options will be added soon.")]
        public string Info1 { get; set; } =  "WelbetoToolbox Light: Player Manager settings.";

        /// <summary>
        /// If true, this will show the user's IP in the tool tip panel in the login/logout list.
        /// </summary>
        public bool ShowIPinTooltip { get; set; } = true;
        /// <summary>
        /// If true, this will show the user's Steam ID in the tool tip panel in the login/logout list.
        /// </summary>
        public bool ShowSteamIdinTooltip { get; set; } = true;
        /// <summary>
        /// If true, this will show the user's SLG ID in the tool tip panel in the login/logout list.
        /// </summary>
        public bool ShowSlgIdInTooltip { get; set; } = true;
        /// <summary>
        ///  If true, this will show the user's shops in the tool tip panel in the login/logout list.
        /// </summary>
        public bool ShowShopsInTooltip { get; set; } = true;
        /// <summary>
        /// Groups that can view the user info in the tool tip.
        /// </summary>
        /// <remarks>
        /// Uses EM's GroupsData for permissions.
        /// </remarks>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)] // read into this set, which ignores case
        public HashSet<string> ShowTooltipInfoToGroups { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This has no initializer, so the rescue command starts disabled (false) until set to
        /// true.
        /// </summary>
        [DescriptionAttribute("WelbetoToolbox Player Manager: The user must be in an online state for this and other timer settings to work."
            + "<br>Set this to True if you wish to enable the vehicle rescue command.")]
        public bool EnableUserVehicleRescueCommand { get; set; }
        /// <summary>
        /// This is a float, so fractional costs are allowed. It defaults to 0, as the description
        /// suggests.
        /// </summary>
        [DescriptionAttribute("When a player tags their vehicle with the rescue custom text, the toolbar will apply this caloric/labor."
            + "<br> Recommendation: 50 cals, or leave it at 0.")]
        public float UserVehicleCommandCaloricCost { get; set; } = 0f;
        /// <summary>
        /// The description says 0 turns the distance check off. Since 0 is also the default, there
        /// is no range limit until this is set.
        /// </summary>
        [DescriptionAttribute("When a player tags their vehicle with the rescue custom text, the user must be within this distance from the vehicle." +
        "<br>Set to 0 to disable this."
            + "<br>Recommendation: 1m to 5m.")]
        public float UserVehicleCommandDistanceLimit {get; set;} = 0f;
        /// <summary>
        /// With the default of false, a vehicle is transported even while its storage slots are in
        /// use.
        /// </summary>
        [DescriptionAttribute("When a player tags their vehicle with the rescue custom text, the system will check "
            + "<br>if the vehicle currently has storage slots being used and refuse to transport it." 
            + "<br>Set this to false to allow vehicle transport regardless the slots in beings used.")]
        public bool UserVehicleMustBeEmpty { get; set;} = false;
        /// <summary>
        /// The value is in minutes and held as a float, so 1.5 means 90 seconds. It defaults to
        /// 120.
        /// </summary>
        [DescriptionAttribute("WelbetoToolbox Player Manager: The user must be in an online state for this and other timer settings to work."
            + "<br>Minutes, a player tagged as authorized, can use the rescue vehicle transport command."
            + "<br>This is cooldown time that the player must wait to use the command."
           + "<br> Recommendation: 20mins ")]
        public float UserVehicleCommandCooldownMinutes { get; set; } = 120;
        /// <summary>
        /// Only the service address is kept here, so the detailed ip command can point at another
        /// address without code changes.
        /// </summary>
        [DescriptionAttribute("Address of the IP geolocation service asked by the detailed ip command.")]
        public string IpGeolocationServiceUrl { get; set; } = "http://api.ipinfodb.com/v3/ip-city/";

        #region Administratives and Groups Support
        /// <summary>
        /// Identifier for this configuration.
        /// </summary>
        public string Identifier { get { return  "WelbetoToolbox-PlayerManager"; } }
        /// <summary>
        /// If the associated module will be calling services not meant GPL, this will be true.
        /// </summary>
        public bool BlackListed { get; set; } = false;

        /// <summary>
        /// Allowing toolbox handlers to work with our groups data.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool Permit(SimpleGroupUser user)
        {
            // This grants every user. The SimpleGroupUser passed in is not inspected.
            return true;
        }
        #endregion

    }
}
