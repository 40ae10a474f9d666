namespace Eco.Welbeto.Entities
{
    /// <summary>
    /// Name and version of a loaded WelbetoToolbox module.
    /// </summary>
    public class WelbetoModule
    {
        /// <summary>
        /// Assembly short name, for example "Eco.Welbeto.Core", which gives the SimpleName "Core".
        /// </summary>
        public string ModuleFullName { get; set; }
        public Version Version { get; set; }
        /// <summary>
        /// Text of the assembly's informational version attribute.
        /// </summary>
        public string DetailedVersion { get; set; }
        /// <summary>Module name without the "Eco.Welbeto." prefix.</summary>
        public string SimpleName => ModuleFullName?.Replace("Eco.Welbeto.", "");
    }
}
