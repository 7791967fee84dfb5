/*
 * Supplies platform services: loading communication and SIF data-core types by reflection from
 * named assemblies, building version text from registry and settings values, collecting help
 * directories, starting a new process for another module, and reading or writing per-module file
 * name settings. Most members read the current database through the application control manager on
 * every access, so they depend on that database and its module key being set. Version numbers are
 * packed integers split by splitVersionParts, and beta markers come from attributes on this
 * assembly and on the assemblies the database's assembly references.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
    internal class CWindowsTrovisView4LogicProvider : ITrovisView4LogicProvider
    {
        public ISdcBaseGUI createCommunicationInterface(string a_strLibrary)
        {
            Assembly framework;
            framework = Assembly.Load(a_strLibrary);

            foreach (Type type in framework.GetTypes())
            {
                // The interface is looked up by full name; the first type in the assembly's
                // enumeration order that implements it is created with its parameterless
                // constructor.
                if (type.GetInterface("IXRIRIO.BaseInterfacesAndTypes.ISdcBaseGUI") != null)
                {
                    return (ISdcBaseGUI)Activator.CreateInstance(type);
                }
            }
            throw new System.Exception("Fatal Error: Unable to load the communication!");
        }

        public int onlineTimerPeriod
        {
            get { return 250;}
        }

        public int onlineReactivationTime
        {
            get { return 500;}
        }

        private CTV4BaseDatabase database
        {
            // Resolved on each access, so the provider always follows whichever database the
            // manager currently holds.
            get { return CTV4ApplicationControlManager.applicationControlManager.database; }
        }

        /// <summary>
        /// Splits a packed decimal version number. Below 10000000: 123045 gives 1.23.45. From
        /// 10000000 on, the major part takes 10^7 and the build five digits: 12345678 gives
        /// 1.23.45678.
        /// </summary>
        private static Version splitVersionParts(int a_nVersion)
        {
            if (a_nVersion >= 10000000)
                return new Version(a_nVersion / 10000000, (a_nVersion % 10000000) / 100000, a_nVersion % 100000);
            else
                return new Version(a_nVersion / 100000, (a_nVersion % 100000) / 1000, a_nVersion % 1000);
        }

        public CTV4VersionInfo getVersionInfo()
        {
            //Version Library
            string strLibraryKey = database.moduleFullKey.Substring(0, database.moduleFullKey.IndexOf("\\"));
            string strLibraryVersion = "(not installed)";
            Version libVersion = new Version(0, 0, 0, 0);
            bool bLibraryIsBeta = false;

            //Version Program (configured or single file)
            string strProgramVersion = "(not installed)";
            Version setVersion = new Version(0, 0, 0, 0);
            bool bProgramIsBeta = false;
                        
            //Library Version
            RegistryKey libraryVersion = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + strLibraryKey);
            if (libraryVersion != null)
            {
                int nVersion = 0;
                object x = libraryVersion.GetValue("Version");
                // A registry value that is not an int leaves nVersion at 0, which splits into
                // 0.0.0 and prints as v0.00.00000.
                if (x is int)
                    nVersion = ((int)x);
                libVersion = splitVersionParts(nVersion);
                // Minor is padded to two digits and build to five, e.g. 123045 splits into 1.23.45
                // and prints as v1.23.00045.
                strLibraryVersion = "v" + libVersion.Major + "." + libVersion.Minor.ToString("00") + "." + libVersion.Build.ToString("00000");
                libraryVersion.Close();
            }

            //Program Version
            string strProgVersion = CSettingsManager.getModuleVersion(database.moduleFullKey);
            int nProgVersion;
            // A missing or non-numeric program version keeps the "(not installed)" text and
            // version 0.0.0.0.
            if (!string.IsNullOrEmpty(strProgVersion) && 
                int.TryParse(strProgVersion, out nProgVersion))
            {
                setVersion = splitVersionParts(nProgVersion);
                strProgramVersion = "v" + setVersion.Major + "." + setVersion.Minor.ToString("00") + "." + setVersion.Build.ToString("00000");
            }
             
            // Library beta status comes from the beta attribute of the executing assembly, not
            // from the registry entry.
            if (BetaVersionAttribute.isAssemblyBeta(Assembly.GetExecutingAssembly()))
            {
                bLibraryIsBeta = true;
            }

            //check all referenced assemblies (not very performant...)
            foreach (AssemblyName name in database.GetType().Assembly.GetReferencedAssemblies())
            {
                // These framework and core assemblies are skipped; the first remaining reference
                // that carries the beta attribute marks the program as beta and ends the loop.
                if (name.Name == "System" || 
                    name.Name == "SyneMex" ||
                    name.Name == "TrovisView4Logic" ||
                    name.Name == "CoreObjects" ||
                    name.Name == "CoreDatabaseLogic" ||
                    name.Name == "mscorlib")
                    continue;
                if (BetaVersionAttribute.isAssemblyBeta(Assembly.Load(name)))
                {
                    bProgramIsBeta = true;
                    break;
                }
            }

            //add Beta notify
            if (bLibraryIsBeta)
            {
                strLibraryVersion += " BETA";
            }
            if (bProgramIsBeta)
            {
                strProgramVersion += " BETA";
            }

            // The last argument is true when the database was not loaded from the main path.
            return new CTV4VersionInfo(strLibraryVersion, libVersion, bLibraryIsBeta, strProgramVersion, setVersion, bProgramIsBeta, !(database.loadedFromMainPath));
        }

        public IfSIF4DataCore createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName)
        {
            Assembly wpfFramework = null;
            try
            {
                // Any load failure is swallowed here and reported below as a FileNotFoundException
                // naming the given assembly.
                wpfFramework = Assembly.Load(Path.GetFileNameWithoutExtension(a_strAssemblyName));
            }
            catch
            {
            }
            if (wpfFramework == null)
            {
                throw new FileNotFoundException("Die Datei " + a_strAssemblyName + " konnte nicht geladen werden.");
            }

            Type dataCore = (from ty in wpfFramework.GetTypes()
                                where ty.IsClass && ty.Name == a_strCoreTypeName
                                select ty).FirstOrDefault();
            if (dataCore != null)
            {
                // The interface is matched by its simple name only; a missing class or one without
                // the interface ends in the exception below.
                if (dataCore.GetInterfaces().Any(interf => interf.Name == "IfSIF4DataCore"))
                {
                    return (IfSIF4DataCore)Activator.CreateInstance(dataCore);
                }
            }

            throw new System.Exception("Das SIF " + a_strCoreTypeName + " in " + a_strAssemblyName + " konnte nicht gefunden werden.");
        }

        public IEnumerable<string> helpFileDirectories
        {
            get 
            {
                List<string> l = new List<string>();
                // The module directory always comes first; registry-derived directories follow it.
                l.Add(database.moduleDirectory);
                try
                {
                    using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\Documentation"))
                    {
                        if (rk != null)
                        {
                            foreach (string s in rk.GetValueNames())
                            {
                                // Each value whose name starts with "docupath", in any letter
                                // case, adds all directories below its path at every depth, but
                                // not the path itself.
                                if (s.ToLowerInvariant().StartsWith("docupath"))
                                    l.AddRange(getSubDirs(rk.GetValue(s).ToString()));
                            }
                        }
                    }
                }
                catch { }
                // Registry and directory errors are swallowed, so the list may hold only the
                // module directory or a partial set.
                return l;
            }
        }

        public bool isHelpFileAvailable(string a_strPathOrName)
        {
            return System.IO.File.Exists(a_strPathOrName);
        }

        private static IList<string> getSubDirs(string a_strPath)
        {
            // A missing path gives an empty array instead of an exception.
            if (System.IO.Directory.Exists(a_strPath))
                return System.IO.Directory.GetDirectories(a_strPath, "*.*", System.IO.SearchOption.AllDirectories);
            else
                return new string[0];
        }

        private static string quoteArgument(string a_strArg)
        {
            // Backslashes right before a quote are doubled and the quote is escaped, so the quote
            // survives command-line parsing, e.g. a"b becomes a\"b; null is treated as an empty
            // string.
            string strEscaped = Regex.Replace(a_strArg ?? "", "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled so they do not escape the closing quote, e.g. dir\
            // becomes dir\\ before the quotes are added.
            strEscaped = Regex.Replace(strEscaped, "(\\\\+)$", "$1$1");
            return "\"" + strEscaped + "\"";
        }

        public void newFile(string a_strModuleKey, int a_nVersionNr, string[] a_strAddCommandLineArgs)
        {
            Process currentProcess = Process.GetCurrentProcess();
            // The prefix is the first segment of the installed key whose second segment equals the
            // module key; First() throws if no installed key matches.
            string strBetriebsart = (from string s in CSettingsManager.installedModulesKeys
                                     where s.Split('\\')[1] == a_strModuleKey
                                     select s.Split('\\')[0]).First();
            string fullPath = currentProcess.MainModule.FileName.Replace(".vshost", "");
            string viewFullPath = fullPath.Replace("\\View4.exe", "");
            // The target is built beside the current executable's folder, e.g. Root\Bin\View4.exe
            // with prefix X gives Root\View4 X\View4.exe; if that file does not exist, the current
            // executable is started instead.
            viewFullPath = viewFullPath.Substring(0, viewFullPath.LastIndexOf('\\'));
            viewFullPath += @"\View4 " + strBetriebsart + @"\View4.exe";
            if (!File.Exists(viewFullPath))
                viewFullPath = fullPath;
            string strCmdArgs = "/db ";
            strCmdArgs += a_strModuleKey;
            // A version of zero or less omits the suffix, e.g. module M with version 3 gives "/db
            // M:3" and with version 0 gives "/db M".
            if (a_nVersionNr > 0)
            {
                strCmdArgs += ":" + a_nVersionNr;
            }
            foreach (string a_strArg in a_strAddCommandLineArgs)
            {
                strCmdArgs += " " + quoteArgument(a_strArg);
            }
            // The new process is started without waiting for it.
            Process.Start(viewFullPath, strCmdArgs);
        }

        public bool isFilenameFormatEnabled
        {
            get
            {
                return CSettingsManager.isFilenameFormatEnabled(database.moduleFullKey);
            }
            set
            {
                CSettingsManager.setFilenameFormatEnabled(database.moduleFullKey, value);
            }
        }

        public string filenameFormatString
        {
            get
            {
                // The format string is kept per module and per current version number, so
                // switching versions reads a different entry.
                return CSettingsManager.getFilenameFormatString(database.moduleFullKey, database.versionTable.currentVersionNr.ToString());
            }
            set
            {
                CSettingsManager.setFilenameFormatString(database.moduleFullKey, database.versionTable.currentVersionNr.ToString(), value);
            }
        }

        public string lastUsedModule
        {
            get
            {
                // Unlike the other settings, this one is not tied to the current database's
                // module.
                return CSettingsManager.lastUsedModule;
            }
            set
            {
                CSettingsManager.lastUsedModule = value;
            }
        }
    }
}
