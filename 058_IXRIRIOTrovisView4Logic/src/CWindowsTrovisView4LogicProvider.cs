/*
 * Windows implementation of the logic provider. It reads switches and version numbers from the
 * local machine registry and loads communication interfaces and SIF data cores by reflection. It
 * also collects help search directories, starts another application process for a new file, and
 * creates local storage folders on demand. Filename format and last used module settings are
 * passed through to CWindowsSettingsManagerProvider, keyed by the database's module key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CoreDatabaseLogic;
using System.Reflection;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;
using Microsoft.Win32;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief WPF implementation of the ITrovisView4LogicProvider interface
     **/
    public class CWindowsTrovisView4LogicProvider : ITrovisView4LogicProvider
    {
        /// <summary>
        /// showStringIDs becomes true only if the value exists and is a nonzero integer. If the key
        /// or the value is missing, it stays false. Only a SecurityException is caught, so other
        /// registry failures still reach the caller.
        /// </summary>
        public CWindowsTrovisView4LogicProvider()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG");
                if (rk != null)
                {
                    Object oValue = rk.GetValue("showStringIDs");
                    if (oValue != null && ((Int32)oValue != 0))
                        showStringIDs = true;
                    rk.Close();
                }
            }
            catch ( System.Security.SecurityException )
            {
                // the registry keys cannot be read, because of insufficient rights.
                // just continue, as the access to this registry key is not obligatory.
            }
        }

        /// <summary>
        /// Set only by the constructor, so a registry change takes effect only for a new provider
        /// instance.
        /// </summary>
        public bool showStringIDs { get; private set; }

        /**
         * \brief Creates a communication interface in the specified math library
         **/
        public IXRIRIO.BaseInterfacesAndTypes.ISdcBaseGUI createCommunicationInterface(String a_strLibrary, CTV4BaseDatabase a_database)
        {
            // first try the new WPF implementation
            foreach (Type t in Assembly.Load("IXRIRIO.SdcWPFGUI").GetTypes())
            {
                // First pass: a WPF implementation is chosen if its namespace contains the library
                // name as a substring. The second pass below accepts any implementing type in the
                // library itself. A failure to load IXRIRIO.SdcWPFGUI is not caught, so the
                // fallback is never reached in that case.
                if ((t.GetInterface("IXRIRIO.BaseInterfacesAndTypes.ISdcBaseGUI") != null) && (t.Namespace.Contains(a_strLibrary)))
                    return (ISdcBaseGUI)Activator.CreateInstance(t);
            }

            // execute type finding metods
            foreach (Type t in Assembly.Load(a_strLibrary).GetTypes())
            {
                if (t.GetInterface("IXRIRIO.BaseInterfacesAndTypes.ISdcBaseGUI") != null)
                    return (ISdcBaseGUI)Activator.CreateInstance(t);
            }

            // throw exception if communication interface cannot be loaded
            throw new System.Exception("Fatal Error: Unable to load the communication!");
        }

        public int onlineTimerPeriod
        {
            get
            {
                return 250; // should be 2/4/8 times faster than slowest tc
            }
        }

        public int onlineReactivationTime
        {
            get
            {
                return 500; // should be 2/4/8 times faster than slowest tc
            }
        }

        /// <summary>
        /// Splits a packed integer into major.minor.build, with the divisors chosen by size. For
        /// example, 105012 gives 1.5.12, 12345678 gives 1.23.45678 and 102030405 gives 1.20.30405.
        /// The revision is left unset.
        /// </summary>
        private static Version splitVersionParts(Int32 a_nVersion)
        {
            if (a_nVersion >= 100000000)
                return new Version( a_nVersion / 100000000, a_nVersion % 100000000 / 100000, a_nVersion % 100000 );
            else
                if (a_nVersion >= 1000000)
                return new Version( a_nVersion / 10000000, a_nVersion % 10000000 / 100000, a_nVersion % 100000 );
            else
                return new Version( a_nVersion / 100000, a_nVersion % 100000 / 1000, a_nVersion % 1000 );
        }

        public CTV4VersionInfo getVersionInfo(CTV4BaseDatabase a_database)
        {
            // moduleFullKey must contain a backslash, because Substring throws on the -1 from
            // IndexOf. The part before it is the family key, so "Fam\Mod" gives "Fam".
            String strModuleKey = a_database.moduleFullKey.Substring(0, a_database.moduleFullKey.IndexOf('\\'));

            // layout release info
            String strGUIVersion = "(not installed)";
            // These defaults are returned when the registry key is missing.
            Version verifiedGUIVersion = new Version(0, 0, 0, 0);

            bool isGUIBeta = false;

            // tool release info
            String strToolVersionInfo = "(not installed)";
            Version verifiedToolVersion = new Version(0, 0, 0, 0);

            bool isModelBeta = false;
            bool isNightlyBuildAppDomain = BetaVersionAttribute.isNightlyBuildAppDomain();

            // The GUI version comes from the family key. Nightly builds read a single shared key
            // instead.
            String registryString = "SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + strModuleKey;
            if (isNightlyBuildAppDomain == true)
            {
                registryString = "SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4 Nightly";
            }

            // read the GUI version from the Registry. Beta version is stored within the assemblies.
            RegistryKey guiInfoKey = Registry.LocalMachine.OpenSubKey(registryString);
            if (guiInfoKey != null)
            {
                // A missing "Version" value reads as 0, which becomes 0.0.0, so the string is
                // "v0.0.0". The cast requires a DWORD value.
                verifiedGUIVersion = splitVersionParts((Int32)guiInfoKey.GetValue("Version", 0));

                strGUIVersion = "v" + verifiedGUIVersion.Major + "." + verifiedGUIVersion.Minor + "." + verifiedGUIVersion.Build;

                guiInfoKey.Close();
            }

            if (isNightlyBuildAppDomain == true)
            {
                // In a nightly build the tool shows the GUI string, while verifiedToolVersion
                // keeps 0.0.0.0.
                strToolVersionInfo = strGUIVersion;
            }
            else
            {
                // now read the tool version from the registry.
                guiInfoKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + a_database.moduleFullKey);
                // The tool version is read from the full module key, one level below the family
                // key used for the GUI.
                if (guiInfoKey != null)
                {
                    verifiedToolVersion = splitVersionParts((Int32)guiInfoKey.GetValue("Version", 0));


                    strToolVersionInfo = "v" + verifiedToolVersion.Major + "." + verifiedToolVersion.Minor + "." + verifiedToolVersion.Build;

                    guiInfoKey.Close();
                }
            }


            if (BetaVersionAttribute.isAssemblyBeta(System.Reflection.Assembly.GetExecutingAssembly()))
            {
                isGUIBeta = true;
            }

            // The model counts as beta if any assembly referenced by the database's own assembly
            // carries the beta mark. The listed framework and shared logic assemblies are skipped.
            // The first beta assembly ends the search, and a reference that cannot be loaded
            // throws.
            foreach (AssemblyName an in a_database.GetType().Assembly.GetReferencedAssemblies())
            {
                if (an.Name == "System" ||
                    an.Name == "TrovisCommonTools3" ||
                    an.Name == "StandardTrovisCommonTools3" ||
                    an.Name == "TrovisView4Logic" ||
                    an.Name == "StandardTrovisView4Logic" ||
                    an.Name == "IXRIRIO.CoreDatabaseLogic" ||
                    an.Name == "TrovisLogic" ||
                    an.Name == "StandardTrovisLogic" ||
                    an.Name == "mscorlib")
                    continue;


                if (BetaVersionAttribute.isAssemblyBeta(Assembly.Load(an)))
                {
                    isModelBeta = true;
                    break;
                }
            }

            // construct real output strings
            if (isNightlyBuildAppDomain == true)
            {
                // add " Nightly" to GUI, if necessary
                strGUIVersion += " Nightly";

                // add " Nightly" to model, if necessary
                strToolVersionInfo += " Nightly";

                // get build time from assembly
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetEntryAssembly();
                // Decodes the automatic assembly version: Build is days since 2000-01-01 and
                // Revision is half the seconds since midnight. For example, Build 100 and Revision
                // 21600 give 10 April 2000, 12:00.
                System.DateTime time = new System.DateTime(2000, 1, 1);
                time += System.TimeSpan.FromDays(myAssembly.GetName().Version.Build);
                time += System.TimeSpan.FromSeconds(myAssembly.GetName().Version.Revision * 2);

                // Date and time are formatted in the current culture.
                strGUIVersion += " (Build " + time.ToShortDateString() + ", " + time.ToShortTimeString() + ")";
            }
            else
            {
                // add " BETA" to GUI, if necessary
                if (isGUIBeta == true)
                    strGUIVersion += " BETA";

                // add " BETA" to model, if necessary
                if (isModelBeta == true)
                    strToolVersionInfo += " BETA";
            }

            // The last argument is true when the database was not loaded from the main path.
            return new CTV4VersionInfo(strGUIVersion, verifiedGUIVersion, isGUIBeta,
                strToolVersionInfo, verifiedToolVersion, isModelBeta,
                a_database.loadedFromMainPath == false);
        }

        public IfSIF4DataCore createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName)
        {
            // require Add-In class to be of type IfSIF4DataCore

            // 1. try to read the assembly and find the built-in type
            IfSIF4DataCore instance = tryCreateSIFDataCore(a_strCoreTypeName, a_strAssemblyName);
            // The second attempt prefixes "Standard" to the assembly name. The German exception is
            // thrown only if both attempts return null.
            if (instance == null)
            {
                // 2. Nothing found -> try with old data structure 
                instance = tryCreateSIFDataCore(a_strCoreTypeName, "Standard" + a_strAssemblyName);
                if (instance == null)
                    throw new System.Exception("Das SIF " + a_strCoreTypeName + " in " + a_strAssemblyName + " konnte nicht gefunden werden.");
            }

            return instance;
        }

        private IfSIF4DataCore tryCreateSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName)
        {
            // 1. try to read the assembly and find the built-in type
            System.Reflection.Assembly assembly = null;
            try
            {
                // Any load failure, not only a missing file, ends in null so that the caller can
                // try the next assembly name.
                assembly = Assembly.Load(Path.GetFileNameWithoutExtension(a_strAssemblyName)); // internal name of the application 
            }
            catch (Exception)
            {
                // do nothing
            }

            if (assembly == null)
                return null;

            // The data core is looked for among the types that load: the GUI classes of a screen
            // assembly need the GUI framework, which a data core does not.
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load appear as null entries and are dropped.
                types = e.Types.Where(t => t != null).ToArray();
            }
            Type classType =
                (from ty in types
                 where ty.IsClass && (ty.Name == a_strCoreTypeName)
                 select ty).FirstOrDefault();


            if (classType != null)
            {
                // The interface is matched by its simple name, not by type identity. Activator
                // then needs a public parameterless constructor.
                if (( // ty.GetInterfaces().Contains(typeof(IfSIF4DataCore)) does not let work -> see MSDN: Type.GetInterfaces
                    from interf in classType.GetInterfaces()
                    where interf.Name == "IfSIF4DataCore"
                    select interf).Any())
                {
                    return (IXRIRIO.TV4Interfaces.IfSIF4DataCore)Activator.CreateInstance(classType);
                }
            }

            return null;
        }

        public IEnumerable<string> getHelpFileDirectories(CTV4BaseDatabase a_database)
        {
            List<string> searchPaths = new List<string>();
            // The module directory always comes first and is added without checking that it
            // exists.
            searchPaths.Add(a_database.moduleDirectory);

            try
            {
                RegistryKey documentation_location_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXRIRIO AG\Documentation");

                if (documentation_location_key != null)
                {
                    using (documentation_location_key)
                    {
                        string[] valueNames = documentation_location_key.GetValueNames();
                        foreach (string valueName in valueNames)
                        {
                            // The match is a case-insensitive prefix test, so "DocuPath" and
                            // "docupath2" both count. Every subdirectory below that path is added,
                            // at any depth, but not the path itself.
                            if (valueName.ToLowerInvariant().StartsWith("docupath", StringComparison.Ordinal))
                                searchPaths.AddRange(getSubDirs(documentation_location_key.GetValue(valueName).ToString()));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // do nothing; return the paths found so far as search result
            }

            return searchPaths;
        }

        public bool isHelpFileAvailable(string a_strPathOrName)
        {
            return File.Exists(a_strPathOrName);
        }

        private static IList<string> getSubDirs(string a_strPath)
        {
            if (Directory.Exists(a_strPath))
                return Directory.GetDirectories(a_strPath, "*.*", SearchOption.AllDirectories);

            // A path that does not exist contributes nothing.
            return new string[0];
        }

        public void newFile(String a_strModuleKey, Int32 a_nVersionNr, String[] a_strAddCommandLineArgs)
        {
            // read my two directories (View4 and concrete version)
            System.Diagnostics.Process processName = System.Diagnostics.Process.GetCurrentProcess();
            // Installed keys have the form "Folder\Module". First throws InvalidOperationException
            // if no key has a second segment equal to a_strModuleKey.
            String strFolderName = CSettingsManager.installedModulesKeys.First(s => s.Split('\\')[1] == a_strModuleKey).Split('\\')[0];
            String myFileName = processName.MainModule.FileName.Replace(".vshost", "");
            // From "X\TV4\View4.exe" this yields "X\TV4", then "X" and finally "X\View4
            // Fam\View4.exe", a sibling installation. If the executable has another name, the
            // Replace does nothing and only the file name is cut off.
            String newFileName = myFileName.Replace("\\View4.exe", "");
            newFileName = newFileName.Substring(0, newFileName.LastIndexOf('\\'));
            newFileName += @"\View4 " + strFolderName + @"\View4.exe";
            // In a nightly build, or when the sibling installation is missing, the current
            // executable is started instead.
            if (BetaVersionAttribute.isNightlyBuildAppDomain() || (System.IO.File.Exists(newFileName) == false))
            {
                newFileName = myFileName;
            }

            String cmdParams = "/db ";
            cmdParams += a_strModuleKey;
            // A version is appended only when it is positive, for example "/db Mod:3". A value of
            // 0 or less leaves just "/db Mod".
            if (a_nVersionNr > 0)
                cmdParams += ":" + a_nVersionNr.ToString();

            foreach (String add in a_strAddCommandLineArgs)
                cmdParams += " " + quoteArgument(add);

            System.Diagnostics.Process.Start(newFileName, cmdParams);
        }

        // encloses a command line argument in quotes so that quotes and backslashes inside it are kept
        private static string quoteArgument(string a_strArgument)
        {
            StringBuilder sb = new StringBuilder("\"");
            int nBackslashes = 0;
            // A null argument becomes "". Backslashes are counted rather than copied, because how
            // many to emit depends on the next character.
            foreach (char c in a_strArgument ?? "")
            {
                if (c == '\\')
                {
                    nBackslashes++;
                    continue;
                }
                // Backslashes directly before a quote are doubled and one more is added to escape
                // the quote, so a\"b becomes a\\\"b. Backslashes before any other character are
                // kept as they are.
                sb.Append('\\', c == '"' ? nBackslashes * 2 + 1 : nBackslashes);
                nBackslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote is not escaped. For
            // example, C:\dir\ becomes "C:\dir\\".
            sb.Append('\\', nBackslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        public void setIsFilenameFormatEnabled(CTV4BaseDatabase a_database, bool a_bEnabled)
        {
            CWindowsSettingsManagerProvider.setFilenameFormatEnabled(a_database.moduleFullKey, a_bEnabled);
        }

        public bool getIsFilenameFormatEnabled(CTV4BaseDatabase a_database)
        {
            return CWindowsSettingsManagerProvider.isFilenameFormatEnabled(a_database.moduleFullKey);
        }

        public string getFilenameFormatString(CTV4BaseDatabase a_database)
        {
            // The format string is looked up per module and per current version number, which
            // requires the database to be a CBaseDatabase.
            return CWindowsSettingsManagerProvider.getFilenameFormatString(a_database.moduleFullKey, ((CBaseDatabase)a_database).versionTable.currentVersionNr.ToString());
        }

        public void setFilenameFormatString(CTV4BaseDatabase a_database, string a_strFileNameFormatString)
        {
            CWindowsSettingsManagerProvider.setFilenameFormatString(a_database.moduleFullKey, ((CBaseDatabase)a_database).versionTable.currentVersionNr.ToString(), a_strFileNameFormatString);
        }

        public string lastUsedModule
        {
            get
            {
                return CWindowsSettingsManagerProvider.lastUsedModule;
            }
            set
            {
                CWindowsSettingsManagerProvider.lastUsedModule = value;
            }
        }

        public string localFilesPath
        {
            get
            {
                string strLocalFilesPath = CWindowsSettingsManagerProvider.trovisViewLocalFilesPath;

                // The folder is created on every read if it is missing, so callers always get an
                // existing path.
                if (Directory.Exists(strLocalFilesPath) == false)
                    Directory.CreateDirectory(strLocalFilesPath);

                return strLocalFilesPath;
            }
        }

        // returns full path (base path + family path) of family-specific save/open location for last go on-line information
        public string getLocalFamilyFilesPath(string a_strModuleFullKey)
        {
            string strLocalFilesPath = CWindowsSettingsManagerProvider.trovisViewLocalFilesPath;

            // Only the family segment of the full key is appended, so all modules of a family
            // share this folder.
            string strDBFilesPath = Path.Combine(strLocalFilesPath, a_strModuleFullKey.Split('\\')[0]);
            if (Directory.Exists(strDBFilesPath) == false)
                Directory.CreateDirectory(strDBFilesPath);
            return strDBFilesPath;
        }

        // returns full path (base path + family path + module path) of pid-module-specific save/open location for last go on-line information
        public string getLocalModuleFilesPath(string a_strModuleFullKey)
        {
            string strLocalFilesPath = CWindowsSettingsManagerProvider.trovisViewLocalFilesPath;

            string strDBFilesPath = Path.Combine(strLocalFilesPath, a_strModuleFullKey);
            if (Directory.Exists(strDBFilesPath) == false)
                Directory.CreateDirectory(strDBFilesPath);
            return strDBFilesPath;
        }

        public bool isInGUIMode
        {
            get
            {
                // This provider always reports GUI mode.
                return true;
            }
        }

        public string getScs2InfoPath(CTV4BaseDatabase a_database)
        {
            // Only the key path is returned, not opened. Nightly builds share one key for every
            // family.
            if (BetaVersionAttribute.isNightlyBuildAppDomain() == false)
                return "SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + CTV4ApplicationControlManager.getFamily(a_database.moduleKey);
            else
                return "SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4 Nightly";
        }

        public CSIFWrapper createSIFWrapper(IXRIRIO.CoreObjects.IBaseDirectory a_Directory, IXRIRIO.CoreObjects.IApplicationInfo a_appInfo)
        {
            // Always the WPF wrapper, whose constructor can throw if the SIF GUI class cannot be
            // resolved.
            return new CWPF_SIFWrapper(a_Directory, a_appInfo);
        }
    }
}
