/*
 * Static helpers for the mod's startup checks. One helper installs a resolver that loads
 * assemblies embedded as resources, and others list the loaded module assemblies and report the
 * server version. Two helpers end the process when the server or core version is too old, one
 * reads a registry value, and two find non-public members through a type's inheritance chain. Each
 * server-version helper goes through IsServerVersionPresent, which parses EcoVersion.VersionNumber
 * again on every call. LoadResourcesAssembly must run before an embedded dependency is first
 * needed, because AssemblyResolve only fires after normal resolution has failed.
 */
using Eco.EM.Framework.Logging;
using Eco.Welbeto.Entities;
using Eco.Shared.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;


namespace Eco.Welbeto.Helpers
{
    public class General
    {
        /// <summary>
        /// Registers a resolver that loads assemblies embedded as resources in the executing assembly.
        /// </summary>
        public static void LoadResourcesAssembly()
        {
            Textual.WriteLine("Adding embedded assemblies on demand loader.", true, Log.LogType.Info);
            // Returning null from the handler lets the runtime's failure go ahead, so other
            // resolvers or the normal error still apply.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, bargs) =>
            {
                string dllResourceName = new AssemblyName(bargs.Name).Name + ".dll";
                var assembly = Assembly.GetExecutingAssembly();
                // Manifest resource names carry a namespace and folder prefix, so the match uses
                // EndsWith, and the first such name wins.
                var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(rn => rn.EndsWith(dllResourceName));
                if (resourceName == null)
                {
                    return null;
                }
                using var stream = assembly.GetManifestResourceStream(resourceName);
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                Textual.WriteLine("loaded " + resourceName, true, Log.LogType.Info);
                // The assembly is loaded from bytes, so it has no file location on disk.
                return Assembly.Load(buffer);
            };
        }

        #region Get module information


        /// <summary>
        /// Get information about all active WELBETO modules (name and version)
        /// </summary>
        /// <returns> List of WELBETO modules </returns>
        public static List<WelbetoModule> GetWelbetoModules()
        {
            // Only assemblies whose full name starts with "Eco.Welbeto." are kept, the core
            // assembly included.
            List<Assembly> allAssembliesLoadedInDomain = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.StartsWith("Eco.Welbeto.")).ToList();
            List<WelbetoModule> listOfWelbetoModules = new List<WelbetoModule>();
            // ToList never yields null. When nothing matches, the method returns null rather than
            // an empty list, so callers must test for null.
            if (allAssembliesLoadedInDomain != null && allAssembliesLoadedInDomain.Count > 0)
            {
                foreach (var assemblyInformation in allAssembliesLoadedInDomain)
                {
                    listOfWelbetoModules.Add(new WelbetoModule()
                    {
                        ModuleFullName = assemblyInformation.GetName().Name,
                        Version = assemblyInformation.GetName().Version,
                        DetailedVersion = assemblyInformation.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion
                    });
                }
                return listOfWelbetoModules;
            }
            return null;
        }

        /// <summary>
        /// Any exception while parsing VersionNumber, such as a bad format, becomes (false, null)
        /// instead of propagating.
        /// </summary>
        private static (bool IsPresent, Version Version) IsServerVersionPresent()
        {
            try
            {
                var version = new Version(Shared.EcoVersion.VersionNumber);
                return (true, version);
            }
            catch (Exception)
            {
                return (false, null);
            }
        }

        /// <summary>
        /// Gets the version of Eco Server
        /// </summary>
        public static Version GetServerVersion()
        {
            if (IsServerVersionPresent().IsPresent == false)
            {
                return new Version(0, 0, 0);
            }
            // The version string is parsed a second time here rather than reusing the first
            // result.
            return IsServerVersionPresent().Version;
        }

        /// <summary>
        /// Gets the version of Eco Server
        /// </summary>
        public static string GetServerVersionString()
        {
            if (IsServerVersionPresent().IsPresent == false)
            {
                return Textual.Localize("Unknown version.");
            }
            // The text comes from EcoVersion.Version, not from the parsed VersionNumber.
            return Eco.Shared.EcoVersion.Version.ToString();
        }

        /// <summary>
        /// Returns full informations about a module
        /// </summary>
        public static WelbetoModule GetWelbetoModule(string name)
        {
            // The module list is built twice. The name comparison is exact and case-sensitive, and
            // null is returned when nothing matches.
            if (GetWelbetoModules().Any(x => x.ModuleFullName == name) == false)
            {
                return null;
            }
            return GetWelbetoModules().FirstOrDefault(x => x.ModuleFullName == name);
        }

        #endregion

        /// <summary>
        /// Fetches the architecture of the OS.
        /// </summary>
        public static string ReturnArchitecture()
        {
            string architecture;

            // This is the operating system's architecture, not the running process's.
            switch (RuntimeInformation.OSArchitecture)
            {
                case Architecture.X64:
                    architecture = "64 bit";
                    break;
                case Architecture.Arm64:
                    architecture = "ARM 64 bit";
                    break;
                case Architecture.X86:
                    architecture = "32 bit";
                    break;
                case Architecture.Arm:
                    architecture = "ARM 32 bit";
                    break;
                default:
                    architecture = "arch not defined";
                    break;
            }
            return architecture;
        }

        /// <summary>
        /// Displays a warning in console with information about the required version
        /// </summary>
        public static void EnsureCorrectServerVersion(Version requiredVersionAtLeast)
        {
            var serverVersion = GetServerVersion();

            // If the version can't be parsed, the method only warns and returns, so an unknown
            // server version never stops the server.
            if (IsServerVersionPresent().IsPresent == false)
            {
                string message = Textual.Localize("Impossible to determine Eco Server version!");
                Textual.WriteLine(ConsoleColor.Blue, message, true, Log.LogType.Warn);
                return;
            }

            if (serverVersion >= requiredVersionAtLeast)
                return;

            string warningMessage = Textual.LocalizeFormat("Wrong Server version detected! This version of WelbetoToolbox requires server to be at least of {0} version! Your current server version of Eco Server is {1}", new string[] { requiredVersionAtLeast.ToString(), serverVersion.ToString() });
            WelbetoToolbox.logger.Error(warningMessage);
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine();
            Console.WriteLine(warningMessage);
            // The three-second pause keeps the red message visible, because FailFast ends the
            // process at once and skips finally blocks and normal shutdown.
            Thread.Sleep(3000);
            Console.ResetColor();

            Environment.FailFast(null);
        }

        public static void CoreCorrectVersion(Version requiredVersion)
        {
            // The first loaded assembly whose name begins with "Eco.Welbeto.Core" is used. If none
            // is loaded, no check happens and the method simply returns.
            Assembly assemblyCore = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName.StartsWith("Eco.Welbeto.Core"));
            if (assemblyCore != null)
            {
                // This checks the AssemblyVersion, not the informational version that
                // GetWelbetoModules reports as DetailedVersion.
                if (assemblyCore.GetName().Version >= requiredVersion)
                    return;
                var stateString = "This module requires Eco.Welbeto.Core version: " + requiredVersion.ToString() + ". Update Eco.Welbeto.Core module and restart your server.";
                WelbetoToolbox.logger.Error(stateString);
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine();
                Console.WriteLine("[WelbetoToolbox]: FATAL ERROR! Module requires Eco.Welbeto.Core version: " + requiredVersion.ToString() + "! Update WelbetoToolbox Core module to required version and restart your server.");
                Thread.Sleep(3000);
                Console.ResetColor();

                Environment.FailFast(null);
            }
        }

        public static string GetRegistryValue(RegistryHive hive, string subKey, string value)
        {
            // The 64-bit registry view is chosen only on X64; every other architecture, Arm64
            // included, reads the 32-bit view.
            Architecture architecture = RuntimeInformation.OSArchitecture;

            try
            {
                RegistryKey? keyInstalled;

                if (architecture == Architecture.X64)
                {
                    using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
                    keyInstalled = baseKey.OpenSubKey(subKey);
                }
                else
                {
                    using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32);
                    keyInstalled = baseKey.OpenSubKey(subKey);
                }
                // A missing subkey leaves keyInstalled null, and the exception from GetValue is
                // caught below. A missing value makes GetValue return null, which interpolates to
                // an empty string. Either way the caller gets "", as it does when registry access
                // fails, for example on non-Windows.
                using (keyInstalled) return $"{keyInstalled.GetValue(value)}";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Used for reflections where access to a privarte field is required.
        /// </summary>
        public static FieldInfo GetPrivateFieldRecursive(System.Type type, string fieldName)
        {
            // GetField on a type does not return private fields declared in its base types, so the
            // search climbs BaseType. With BindingFlags.Instance only, static fields are never
            // found.
            FieldInfo field = type.GetField(fieldName, BindingFlags.GetField | BindingFlags.NonPublic | BindingFlags.Public
                                                        | BindingFlags.Instance);
            if (field != null)
            {
                return field;
            }
            System.Type baseType = type.BaseType;
            if (baseType == null)
            {
                return null;
            }
            // The recursion stops after object, whose BaseType is null, so a field absent from the
            // whole chain yields null.
            return GetPrivateFieldRecursive(baseType, fieldName);
        }

        public static MethodInfo GetPrivateMethodRecursive(System.Type type, string methodName)
        {
            // GetMethod throws AmbiguousMatchException if several overloads with this name exist
            // at the level being searched.
            MethodInfo method = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (method != null)
            {
                return method;
            }
            System.Type baseType = type.BaseType;
            if (baseType == null)
            {
                return null;
            }
            return GetPrivateMethodRecursive(baseType, methodName);
        }
    }
}
