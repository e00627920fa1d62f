/*
 * Turns a loaded parameter file into a cached snapshot and derives parameter lists from it. A
 * file-load event passes a CTroFile to SavePreProcessedLoadedFile. That method copies the
 * Parameter table into lists of strings, serializes them with the header into a binary file under
 * local application data, and publishes a copy of the file in the AppDomain under "TroFile".
 * LoadProcessedFile reads the snapshot back. GetListOfEditedItems, GetIdListOfLoadedFile and
 * GetParameterListFromLoadedFile then read its rows by column title, and the last of them matches
 * the IDs against a version-specific column of an XML parameter table.
 */
using IXRIRIO.BaseDeviceCommunication;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreObjectsLogic;
using IXRIRIO.CoreObjectsLogic.Localization;
using IXRIRIO.CoreObjectsLogicHelpers;
using IXRIRIO.Globals;
using IXRIRIO.GalvaVio;
using IXRIRIO.KTObjectDescriptions;
using IXRIRIO.SdcMemoryModule2;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.SdcMemoryModuleValueDescriptions;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TV4Interfaces.GUI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.XPath;

namespace TrovisDllGemeinsameKlassen
{
    public class LoadFile
    {
        /// <summary>
        /// Event handler. e must be a CFileOperationEventArgs; any other type throws
        /// InvalidCastException at the cast.
        /// </summary>
        public static void StartLoadFileEvent(object sender, EventArgs e)
        {
            CTroFile stFileManager;

            stFileManager = ((CFileOperationEventArgs)e).troFile;
            SavePreProcessedLoadedFile(stFileManager);

        }
        /// <summary>
        /// Both paths sit under the current user's local application data folder. The file path is
        /// the one that both saving and loading use.
        /// </summary>
        static public string m_sPathLoadedFileBinaryDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
        static public string m_sPathLoadedFileBinary = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\LoadedFileBinary.bin";

        public static void SaveFileEvent(object sender, EventArgs e)
        {
            CTroFile stFileManager;

            stFileManager = ((CFileOperationEventArgs)e).troFile;
        }
        /// <summary>
        /// Each table named "Parameter" adds its own title row followed by its rows, so index 0
        /// holds the titles of the first such table. With no such table the list stays empty, and
        /// the later lookups of row 0 throw.
        /// </summary>
        private static void SavePreProcessedLoadedFile(CTroFile stFileManager)
        {
            List<List<string>> lilisParameterItems = new List<List<string>>();

            foreach (CTurboDataTable table in stFileManager.dataSet.tables)
            {
                if (table.name == "Parameter")
                {
                    List<string> lisParameterTitles = new List<string>();

                    // Row 0 lists the column names in the order the table enumerates its columns.
                    foreach (string sRowName in table.columns)
                    {
                        lisParameterTitles.Add(sRowName);
                    }
                    lilisParameterItems.Add(lisParameterTitles);

                    for (int rows = 0; rows < table.rowCount; rows++)
                    {
                        List<string> lisRow = new List<string>();
                        lisRow.AddRange(table.getRow(rows).ToList());

                        lilisParameterItems.Add(lisRow);
                    }
                }
            }

            ProcessedLoadedFile outFile = new ProcessedLoadedFile(stFileManager.headerData, lilisParameterItems);

            // FileMode.Create replaces an existing snapshot. FileStream does not create folders,
            // so the LandeBex\TV4 folder must already exist or this throws.
            FileStream sWriter = new FileStream(m_sPathLoadedFileBinary, FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                // Only SerializationException is caught and traced, and the stream is closed in
                // the finally block either way.
                bf.Serialize(sWriter, outFile);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
            }
            finally
            {
                sWriter.Close();
            }


            // The new CTroFile is built from the same project, header and parameter data. Other
            // code in this AppDomain can fetch it with GetData("TroFile").
            CTroFile tempFile = new CTroFile(stFileManager.projectData, stFileManager.headerData, stFileManager.parameterData);
            AppDomain.CurrentDomain.SetData("TroFile", tempFile);

        }
        /// <summary>
        /// Returns null when no snapshot file exists or when deserialization throws
        /// SerializationException; other exceptions propagate to the caller.
        /// </summary>
        public static ProcessedLoadedFile LoadProcessedFile()
        {
            BinaryFormatter bf = new BinaryFormatter();
            ProcessedLoadedFile load = null;
            
            if (File.Exists(m_sPathLoadedFileBinary))
            {
                FileStream sReader = new FileStream(m_sPathLoadedFileBinary, FileMode.Open);
                try
                {
                    BinaryFormatter bformatter = new BinaryFormatter();
                    // The cast throws InvalidCastException if the stored object is not a
                    // ProcessedLoadedFile, and the finally block still closes the stream.
                    load = (ProcessedLoadedFile)bformatter.Deserialize(sReader, typeof(ProcessedLoadedFile));
                }
                catch (System.Runtime.Serialization.SerializationException e)
                {
                    System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                }
                finally
                {
                    sReader.Close();
                }
            }
            return load;
        }
        /// <summary>
        /// Returns the Item cell of each row whose StateEx cell is exactly "edit". With titles
        /// ["Item","Value","StateEx"] and a row ["P1","5","edit"], the result is ["P1"]. A missing
        /// title leaves its index at 0, and a row shorter than an index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<string> GetListOfEditedItems(ProcessedLoadedFile LoadedFileRepr)
        {
            int iItemIndex = 0;
            int iStateExIndex = 0;
            List<string> lisItems = new List<string>();
            for (int i = 0; i < LoadedFileRepr.lilisParameterItems[0].Count; i++)
            {
                if (LoadedFileRepr.lilisParameterItems[0][i] == "StateEx")
                {
                    iStateExIndex = i;
                }
                else if (LoadedFileRepr.lilisParameterItems[0][i] == "Item")
                {
                    iItemIndex = i;
                }
            }
            // The loop also visits the title row, which is never added when the StateEx title
            // exists, because that cell then reads "StateEx".
            foreach (List<string> lis in LoadedFileRepr.lilisParameterItems)
            {
                if (lis[iStateExIndex] == "edit")
                {
                    lisItems.Add(lis[iItemIndex]);
                }
            }
            return lisItems;
        }
        /// <summary>
        /// Same parsing as the method of this name in CommonFunctions, but sPath is the full path
        /// of the XML file itself. A repeated SPP_ID text throws from Dictionary.Add.
        /// </summary>
        public static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath, string sModule, string sVersion)
        {
            string sRoot = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModule, sVersion);
            XPathDocument doc = new XPathDocument(sPath);
            XPathNodeIterator xpi = doc.CreateNavigator().Select(sRoot);

            Dictionary<string, DB_ENTRY> dictKTSPP = new Dictionary<string, DB_ENTRY>();

            while (xpi.MoveNext())
            {
                DB_ENTRY entry = new DB_ENTRY();

                XPathNodeIterator xpi2 = xpi.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);

                while (xpi2.MoveNext())
                {
                    if (string.Compare(xpi2.Current.Name, "Position") == 0)
                    {
                        entry.nPos = Convert.ToInt32(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "Typ_SPP") == 0)
                    {
                        entry.strType = xpi2.Current.Value;
                    }
                    else if (string.Compare(xpi2.Current.Name, "Online-Read") == 0)
                    {
                        entry.bOnlineRead = Convert.ToBoolean(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "Offline-Read") == 0)
                    {
                        entry.bOfflineRead = Convert.ToBoolean(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "Online-Write") == 0)
                    {
                        entry.bOnlineWrite = Convert.ToBoolean(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "Offline-Write") == 0)
                    {
                        entry.bOfflineWrite = Convert.ToBoolean(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "Online-Reset") == 0)
                    {
                        entry.bOnlineReset = Convert.ToBoolean(xpi2.Current.Value);
                    }
                    else if (string.Compare(xpi2.Current.Name, "SPP_ID") == 0)
                    {
                        entry.strSPP_ID = xpi2.Current.Value;
                    }
                    else if (string.Compare(xpi2.Current.Name, "ID") == 0)
                    {
                        entry.strID = xpi2.Current.Value;
                    }
                }

                int iExists = entry.strType.IndexOf(':');
                if (iExists == -1)
                {
                    entry.strSubType = "";
                }
                else
                {
                    entry.strSubType = entry.strType.Substring(iExists + 1);
                    entry.strType = entry.strType.Substring(0, iExists);
                }

                dictKTSPP.Add(entry.strSPP_ID, entry);
            }

            return dictKTSPP;
        }
        #region Parameteridee

        /// <summary>
        /// Collects the distinct Item values of the loaded file and returns the matching entries of
        /// the module's Old422.xml parameter table.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetParameterListFromLoadedFile(IApplicationInfo a_applicationInfo, ProcessedLoadedFile LoadedFileRepr)
        {
            List<CommonFunctions.ParameterEntry> lisImportedParameters = new List<CommonFunctions.ParameterEntry>();
            Dictionary<string, CommonFunctions.ParameterEntry> dicImportedParameters = new Dictionary<string, CommonFunctions.ParameterEntry>();
            List<string> IdListOfLoadedFile = GetIdListOfLoadedFile(LoadedFileRepr);

            return GenerateImportedParameterListFromIdListAndOldXML(a_applicationInfo, LoadedFileRepr, IdListOfLoadedFile);
        }
        /// <summary>
        /// Skips row 0, which holds the titles, and keeps each Item value once in first-seen order:
        /// Item cells "A", "B", "A" give ["A", "B"]. List.Contains makes this quadratic in the row
        /// count, and the column lookup throws if no "Item" title exists.
        /// </summary>
        public static List<string> GetIdListOfLoadedFile(ProcessedLoadedFile LoadedFileRepr)
        {
            List<string> IdList = new List<string>();
            int iIdIndex = GetColumnIndexOfItemIdInLoadedFileLines(LoadedFileRepr);
            
            for (int Ziele = 1; Ziele < LoadedFileRepr.lilisParameterItems.Count; Ziele++)
            {
                if (IdList.Contains(LoadedFileRepr.lilisParameterItems[Ziele][iIdIndex]) == false)
                {
                    IdList.Add(LoadedFileRepr.lilisParameterItems[Ziele][iIdIndex]);
                }
            }
            return IdList;
        }
        /// <summary>
        /// Returns the first index whose title is exactly "Item", comparing case-sensitively.
        /// </summary>
        private static int GetColumnIndexOfItemIdInLoadedFileLines(ProcessedLoadedFile LoadedFileRepr)
        {
            for (int i = 0; i < LoadedFileRepr.lilisParameterItems[0].Count; i++)
            {
                if (LoadedFileRepr.lilisParameterItems[0][i] == "Item")
                {
                    return i;
                }
            }
            throw new Exception("Spalte \"Item\" konnte nicht gefunden werden");
        }
        private static List<CommonFunctions.ParameterEntry> GenerateImportedParameterListFromIdListAndOldXML(IApplicationInfo a_applicationInfo, ProcessedLoadedFile LoadedFileRepr, List<string> IdListOfLoadedFile)
        {
            // ModuleDirectory comes from the application info's additional values, and the XML is
            // read from Old422.xml inside that folder.
            string path = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + @"\Old422.xml";           
            // The column name carries the file's SDC version: version "12" gives "_SDC_KTSPP_12".
            string sSDCColumnIdentifier = string.Format("_SDC_KTSPP_{0}", LoadedFileRepr.version);

            XPathDocument doc = new XPathDocument(path);
            // Selects every _PARAMETER element directly under the root element, whatever the root
            // is called.
            XPathNodeIterator xpi = doc.CreateNavigator().Select("/*/_PARAMETER"); 

            return GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(xpi, sSDCColumnIdentifier, IdListOfLoadedFile);
        }
        /// <summary>
        /// Child names are matched ordinally and case-sensitively, and a later duplicate child
        /// overwrites an earlier one. An element that lacks the version column leaves
        /// communicationItem null.
        /// </summary>
        private static List<CommonFunctions.ParameterEntry> GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(XPathNodeIterator xpi, string sSDCColumnIdentifier, List<string> IdListOfLoadedFile)
        {
            List<CommonFunctions.ParameterEntry> ParList = new List<CommonFunctions.ParameterEntry>();
            while (xpi.MoveNext())
            {
                CommonFunctions.ParameterEntry parEntry = new CommonFunctions.ParameterEntry();

                XPathNodeIterator xpi2 = xpi.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);
                while (xpi2.MoveNext())
                {
                    if (string.Compare(xpi2.Current.Name, sSDCColumnIdentifier) == 0)
                    {
                        parEntry.communicationItem = xpi2.Current.Value;
                    }
                    else if (string.Compare(xpi2.Current.Name, "NameD") == 0)
                    {
                        parEntry.name = xpi2.Current.Value;
                    }
                    else if (string.Compare(xpi2.Current.Name, "ID") == 0)
                    {
                        parEntry.Id = xpi2.Current.Value;
                    }
                }
                // An entry present with an empty version element is kept, since only null is
                // excluded. The output follows the XML's order rather than the order of
                // IdListOfLoadedFile, and an ID found in several _PARAMETER elements yields
                // several entries.
                if (IdListOfLoadedFile.Contains(parEntry.Id) && parEntry.communicationItem != null) //sonst ist die zu erstellende Parameterliste ein wenig zu lang
                {
                    ParList.Add(parEntry);
                }
            }
            return ParList;
        }

        #endregion
    }
}
