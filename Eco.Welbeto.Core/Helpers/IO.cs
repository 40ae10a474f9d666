using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eco.EM.Framework.Logging;

namespace Eco.Welbeto.Helpers
{
    public partial class IO
    {
        /// <summary>
        /// Checks if directory exists, if not creates one.
        /// </summary>
        public static void ModuleDirectoryExistsCreate(string path, string moduleName)
        {
            // Nothing is done and nothing is logged when the folder already exists.
            if (Directory.Exists(path) == false)
            {
                try
                {
                    // CreateDirectory also makes any missing parent folders on the way.
                    Directory.CreateDirectory(path);
                    Textual.WriteLine(Textual.LocalizeFormat("{0} directory created.", new string[] { moduleName }), true, Log.LogType.Info);
                }
                catch (Exception ex)
                {
                    // A failure is reported and swallowed, so callers get no exception and cannot
                    // assume the folder exists afterwards.
                    Errors.ErrorConsoleCreateDirectory(path, ex);
                }
            }
        }

        /// <summary>
        /// Checks if only extension are only the allowed ones.
        /// </summary>
        public static bool CheckOnlyAllowedExtension(string allowedExtension, string path)
        {
            // A missing folder counts as holding only allowed files, so no warning is raised for
            // it.
            if (Directory.Exists(path))
            {
                // The search covers every subfolder, so a stray file at any depth fails the check.
                if (Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).Length == 0)
                    return true;

                List<string> files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();

                if (files != null && files.Count > 0)
                {
                    List<string> extensions = new List<string>();
                    files.ForEach(delegate (string file)
                    {
                        extensions.Add(Path.GetExtension(file));
                    });

                    // Extensions keep their dot, so allowedExtension must include it (".json", not
                    // "json"). Case is ignored, so "data.JSON" passes for ".json".
                    return extensions.Any(x => !x.Equals(allowedExtension, StringComparison.OrdinalIgnoreCase)) == false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Returns list of files with which extensions are different than allowed one.
        /// </summary>
        public static List<string> GetOldConfigsInLocFull(string allowedExtension, string path)
        {
            // Returns null, not an empty list, for a missing or empty folder; callers must check
            // for null.
            if (Directory.Exists(path))
            {
                if (Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).Length == 0)
                    return null;

                List<string> files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).ToList();

                if (files != null && files.Count > 0)
                {
                    // Case is ignored, so "A.JSON" is removed when the allowed extension is
                    // ".json".
                    if (files.Any(x => Path.GetExtension(x).Equals(allowedExtension, StringComparison.OrdinalIgnoreCase) == true))
                    {
                        files.RemoveAll(x => Path.GetExtension(x).Equals(allowedExtension, StringComparison.OrdinalIgnoreCase) == true);
                    }
                    // The paths come as GetFiles gives them, from subfolders too. The list is
                    // empty when every file has the allowed extension.
                    return files;
                }
                return null;
            }
            return null;
        }


        /// <summary>
        /// Checks config files in Loc / Mods in term of extensions.
        /// </summary>
        public static void CheckConfigFilesInModsLoc(string allowedExtension, string pathLoc)
        {
            // This only reports; the files stay where they are.
            if (CheckOnlyAllowedExtension(allowedExtension, pathLoc) == false)
            {
                Display.OldConfigLocWarning(allowedExtension, pathLoc);
            }
        }

        /// <summary>
        /// Runs several console displays and a delay to display old naming in colors and make sure module won't execute.
        /// </summary>
        private static void DisplayInvalidLocationFatal(string fileName, string invalidPath, string correctPath)
        {
            string line1 = fileName + " detected in " + invalidPath + " This location is invalid!";
            string line2 = "As of update 1.0.3, welbeto-core.dll should be placed in " + correctPath;

            Errors.ErrorFatalConsole(line1, line2);
        }

        /// <summary>
        /// Runs several console displays and a delay to display old naming in colors and make sure module won't execute.
        /// </summary>
        private static void DisplayInvalidOldNamingFatal(string fileName)
        {
            string line1 = fileName + " is an old version of WelbetoToolbox module.";
            string line2 = "Modules which name starts with welbeto- has been depracted and are not in use anymore.";
            string line3 = "Please download the new versions, delete the old ones and restart your server.";

            Errors.ErrorFatalConsole(line1, line2, line3);
        }
    }
}
