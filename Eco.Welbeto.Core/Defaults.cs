namespace Eco.Welbeto
{
    /// <summary>
    /// Where WelbetoToolbox keeps its files, relative to the server's folder.
    /// </summary>
    public static class Defaults
    {
        public static string mainPath = "Configs";
        /// <summary>
        /// Computed once from mainPath at type initialization. Changing mainPath later does not
        /// update it.
        /// </summary>
        public static string configsPath = Path.Combine(mainPath, "WelbetoToolbox");
    }
}
