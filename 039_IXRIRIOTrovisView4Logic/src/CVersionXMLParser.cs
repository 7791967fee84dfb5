/*
 * Loads a module's version description and translated texts from XML files in the module directory
 * and exposes the results as read-only properties, all filled once in the constructor. The version
 * file supplies a _STATIC table (module name, mismatch-loading flag and message) and a _VERSION
 * table (one row per format version). The language file supplies a _LANGUAGE table of ID-to-text
 * rows. Any text value starting with '$' is treated as a key into that language table, and each
 * helper resolves it the same way. Both files must be read before the helpers run, since the
 * helpers take the tables as arguments.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4SettingsManager;
using System.IO;

namespace IXRIRIO.TrovisView4Logic
{
    public class CVersionXMLParser
    {


        /// <summary>
        /// Builds both paths from the module's directory and database name. For database name
        /// "Pump" and language "deu" they are Pump_version.xml and Pump_deu.xml. If the language
        /// file is missing, languageSupported becomes false and Pump_eng.xml is read instead, so
        /// '$' texts still resolve, though in the fallback language.
        /// </summary>
        public CVersionXMLParser(string a_strModuleFullKey, string a_strLanguage)
        {
            string strVersionXMLFilename = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_version.xml");
            string strLanugageXMLFilename = Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_" + a_strLanguage + ".xml");

            //Read version infos
            CTurboDataSet cVersionDataset = new CTurboDataSet();
            CTurboDataSet cTranslatedDataSet = new CTurboDataSet();

            cVersionDataset.readXml(strVersionXMLFilename);

            if (File.Exists(strLanugageXMLFilename))
            {
                this.languageSupported = true ;  
                cTranslatedDataSet.readXml(strLanugageXMLFilename);
            }
            else
            {
                this.languageSupported = false;  
                //Language version of xml file does not exist. Read default language version
                cTranslatedDataSet.readXml(Path.Combine(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey) + "_eng.xml"));
            }
       

            CTurboDataTable cStaticTable = cVersionDataset.getTable("_STATIC");
            CTurboDataTable cVersionTable = cVersionDataset.getTable("_VERSION");
            CTurboDataTable cLanguageTable = cTranslatedDataSet.getTable("_LANGUAGE");
      
            //Name of the module
            this.translatedModuleName = getDeviceName(cStaticTable, cLanguageTable);

            //Should the loading of a file that was saved with a format of an older version be permitted?
            this.loadFileWithMissmatchVersion = getLoadFileWithMissmatchVersion(cStaticTable);

            this.loadFileMissmatchVersionMessage = getLoadFileWithMissmatchVersionMessage(cStaticTable, cLanguageTable);

            //Versions
            this.versionInfos = getVersionInfos(cVersionTable, cLanguageTable);
        }

        /// <summary>
        /// True unless _STATIC holds a LOAD_FILE_WITH_MISSMATCH_VERSION row whose Name parses as
        /// false.
        /// </summary>
        public bool loadFileWithMissmatchVersion
        {
            get;
            private set;
        }

        public string loadFileMissmatchVersionMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// False when the requested language file was missing and the English file was read
        /// instead.
        /// </summary>
        public bool languageSupported
        {
            get;
            private set;
        }

        public string translatedModuleName
        {
            get;
            private set;
        }

        public IList<CVersionInfo> versionInfos
        {
            get;
            private set;
        }


        /// <summary>
        /// Returns true when the row is absent. Otherwise bool.Parse converts the Name column,
        /// accepting "true" or "False" in any letter case and throwing FormatException for other
        /// text.
        /// </summary>
        private bool getLoadFileWithMissmatchVersion(CTurboDataTable a_StaticTable)
        {
            int iRow = a_StaticTable.findRowIndex("Type", "LOAD_FILE_WITH_MISSMATCH_VERSION");
            if (iRow < 0)
            {
                return true;    //"LOAD_FILE_WITH_MISSMATCH_VERSION" is optional, loading is permitted if missing
            }
            else
            {
                return bool.Parse(a_StaticTable.getItem("Name", iRow)); 
            }
        }


        /// <summary>
        /// A missing row yields an empty string. A value such as "$17" is stripped to "17" and
        /// replaced by the Name of the _LANGUAGE row whose ID is "17"; any other value is returned
        /// as is.
        /// </summary>
        private string getLoadFileWithMissmatchVersionMessage(CTurboDataTable a_StaticTable, CTurboDataTable a_LanguageTable)
        {
            int iRow = a_StaticTable.findRowIndex("Type", "LOAD_FILE_WITH_MISSMATCH_VERSION_MESSAGE");
            if (iRow < 0)
            {
                return string.Empty;    //"LOAD_FILE_WITH_MISSMATCH_VERSION_MESSAGE" is optional
            }


            string strMessage = a_StaticTable.getItem("Name", iRow);

            if (strMessage.StartsWith("$"))
            {
                //Remove leading '$'
                strMessage = strMessage.Remove(0, 1);

                //This is a reference to the language version document
                iRow = a_LanguageTable.findRowIndex("ID", strMessage);
                strMessage = a_LanguageTable.getItem("Name", iRow);
                return strMessage;
            }
            else
            {
                return strMessage;
            }
        }

        /// <summary>
        /// Resolves the _STATIC row of Type NAME with the same '$' lookup as the mismatch message;
        /// a plain value such as "Pump 3" comes back unchanged.
        /// </summary>
        private string getDeviceName(CTurboDataTable  a_StaticTable, CTurboDataTable a_LanguageTable)
        {
            //Read translated module name first
            int iRow = a_StaticTable.findRowIndex("Type", "NAME");
            string strModuleName = a_StaticTable.getItem("Name", iRow);

            if (strModuleName.StartsWith("$"))
            {
                //Remove leading '$'
                strModuleName = strModuleName.Remove(0, 1);

                //This is a reference to the language version document
                iRow = a_LanguageTable.findRowIndex("ID", strModuleName);
                strModuleName = a_LanguageTable.getItem("Name", iRow);
                return strModuleName;
            }
            else
            {
                return strModuleName;
            }
        }



        /// <summary>
        /// Produces one CVersionInfo per _VERSION row, in table order, with no sorting or duplicate
        /// removal. VER goes through CMathHelper.tryParseInt, and Name is looked up in the language
        /// table when it starts with '$'. An empty table gives an empty list.
        /// </summary>
        private List<CVersionInfo> getVersionInfos(CTurboDataTable a_VersionTable, CTurboDataTable a_LanguageTable)
        {
            List<CVersionInfo> cVersionInfos = new List<CVersionInfo>();

            int iRowCnt = a_VersionTable.rowCount;
            for (int i = 0; i < iRowCnt; i++)
            {
                int iVer=0;
                CMathHelper.tryParseInt(a_VersionTable.getItem("VER", i), out iVer);
                string strName = a_VersionTable.getItem("Name", i);

                //Check if name links to language table
                if (strName.StartsWith("$"))
                {
                    //Remove leading '$'
                    strName = strName.Remove(0, 1);
                    //Start with language table
                    int iRow = a_LanguageTable.findRowIndex("ID", strName);
                    strName = a_LanguageTable.getItem("Name", iRow);
                }

                cVersionInfos.Add(new CVersionInfo() { translatedVersionName = strName, version = iVer });
            }

            return cVersionInfos;
        }
    }
}
