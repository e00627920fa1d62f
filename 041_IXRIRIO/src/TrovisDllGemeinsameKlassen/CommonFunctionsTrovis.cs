/*
 * Reads parameter descriptions from module XML files and keeps a copy of the last loaded parameter
 * file for a later import. SPP XML files become DB_ENTRY dictionaries keyed by SPP_ID. When a file
 * is loaded, StartLoadFileEvent flattens its "Parameter" table into rows of strings (row 0 holds
 * column names) and writes them with DataContractSerializer to a file under LocalApplicationData.
 * LoadProcessedFile reads that file back, and the list helpers use its Item and StateEx columns to
 * pick parameter ids, which are then matched against the _PARAMETER entries of Old422.xml.
 */
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.IO;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using System.Windows;
using System.Runtime.Serialization;


namespace TrovisDllGemeinsameKlassen
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Reads KTSPP&lt;module&gt;.xml from the parent of sModulePath and turns every element
        /// SSP_SPP_&lt;module&gt;_&lt;version&gt; under root _KTSPP&lt;module&gt; into one
        /// DB_ENTRY; module "X" and version "2" give the XPath /_KTSPPX/SSP_SPP_X_2. Entries are
        /// keyed by SPP_ID parsed as int, so a non-numeric SPP_ID throws FormatException and a
        /// repeated one makes Add throw ArgumentException. When no element matches, the result is
        /// empty.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> SPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {
            string strSPPFile = sModulePath + "/../" + string.Format("KTSPP{0}.xml", sModuleName);
            string strXPath = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);

            XPathDocument doc = new XPathDocument(strSPPFile);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator xpi = nav.Select(strXPath);
            Dictionary<int, DB_ENTRY> SPPDictionary = new Dictionary<int, DB_ENTRY>();
            Dictionary<int, List<int>> SubParameterView = new Dictionary<int, List<int>>();

            while (xpi.MoveNext())
            {
                DB_ENTRY db = new DB_ENTRY();
                XPathNodeIterator xpiChild = xpi.Current.SelectChildren(XPathNodeType.Element);
                while (xpiChild.MoveNext())
                {
                    // Child elements are matched by exact, case-sensitive name, and unknown names
                    // are ignored; a repeated name overwrites the earlier value. The boolean
                    // children must hold text Convert.ToBoolean accepts, such as "True" or
                    // "false", or a FormatException is thrown.
                    if (string.Compare(xpiChild.Current.Name, "Position") == 0)
                        db.nPos = Convert.ToInt32(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Typ_SPP") == 0)
                        db.strType = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "Online-Read") == 0)
                        db.bOnlineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Read") == 0)
                        db.bOfflineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Write") == 0)
                        db.bOnlineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Write") == 0)
                        db.bOfflineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Reset") == 0)
                        db.bOnlineReset = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "SPP_ID") == 0)
                        db.strSPP_ID = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "ID") == 0)
                        db.strID = xpiChild.Current.Value;
                }
                // Typ_SPP may carry a subtype after its first colon: "A:B" becomes type "A" and
                // subtype "B", "A:B:C" becomes "A" and "B:C", and a value with no colon stays
                // whole with an empty subtype.
                int nSubType = db.strType.IndexOf(':');
                if (nSubType == -1)
                {
                    db.strSubType = "";
                }
                else
                {
                    db.strSubType = db.strType.Substring(nSubType + 1);
                    db.strType = db.strType.Substring(0, nSubType);
                }

                SPPDictionary.Add(Convert.ToInt32(db.strSPP_ID), db);
                if (SubParameterView.ContainsKey(db.nPos))
                    SubParameterView[db.nPos].Add(Int32.Parse(db.strSPP_ID));
                else
                    SubParameterView.Add(db.nPos, new List<int>() { Int32.Parse(db.strSPP_ID) });
            }

            return SPPDictionary;
        }

        /// <summary>
        /// Parses like SPPDictionaryErzeugen, but always reads OldKTSPP422.xml inside sModulePath;
        /// sModuleName and sVersion only shape the XPath. Keys are the SPP_ID text as written, so
        /// "07" and "7" are different keys, and a repeated SPP_ID throws ArgumentException.
        /// </summary>
        public static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {
            string strSPPFile = sModulePath + "\\OldKTSPP422.xml";
            string strXPath = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);

            XPathDocument doc = new XPathDocument(strSPPFile);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator xpi = nav.Select(strXPath);
            Dictionary<string, DB_ENTRY> AltesSPPDictionary = new Dictionary<string, DB_ENTRY>();

            while (xpi.MoveNext())
            {
                DB_ENTRY db = new DB_ENTRY();
                XPathNodeIterator xpiChild = xpi.Current.SelectChildren(XPathNodeType.Element);
                while (xpiChild.MoveNext())
                {
                    if (string.Compare(xpiChild.Current.Name, "Position") == 0)
                        db.nPos = Convert.ToInt32(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Typ_SPP") == 0)
                        db.strType = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "Online-Read") == 0)
                        db.bOnlineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Read") == 0)
                        db.bOfflineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Write") == 0)
                        db.bOnlineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Write") == 0)
                        db.bOfflineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Reset") == 0)
                        db.bOnlineReset = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "SPP_ID") == 0)
                        db.strSPP_ID = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "ID") == 0)
                        db.strID = xpiChild.Current.Value;
                }
                int nSubType = db.strType.IndexOf(':');
                if (nSubType == -1)
                {
                    db.strSubType = "";
                }
                else
                {
                    db.strSubType = db.strType.Substring(nSubType + 1);
                    db.strType = db.strType.Substring(0, nSubType);
                }

                AltesSPPDictionary.Add(db.strSPP_ID, db);
                
            }

            return AltesSPPDictionary;
        }

        /// <summary>
        /// Writes the loaded file's version as one byte at index 1578 of the byte array in Regler's
        /// public field aDatentraegerabbild. byte.Parse accepts only whole numbers from 0 to 255
        /// and throws FormatException or OverflowException on other text. The field must exist and
        /// hold a byte[] of at least 1579 bytes, or the call throws.
        /// </summary>
        public static void CopyFWVersionManuallyIntoReglerabbild<T>(ref T Regler, ProcessedLoadedFile LoadedFileRepr)
        {
            //272 crtl
            //1578 scc
            int iOffset = 1578;
            
            var regType = typeof(T);

            // Arrays are reference types, so the write below changes the array Regler holds even
            // when T is a struct and GetValue reads from a boxed copy.
            object fieldValue = regType.GetField("aDatentraegerabbild").GetValue(Regler);
            
            (fieldValue as byte[])[iOffset] = byte.Parse(LoadedFileRepr.version);

            regType.GetField("aDatentraegerabbild").SetValue(Regler, fieldValue);

        }

        /// <summary>
        /// One _PARAMETER entry of Old422.xml: Id comes from ID, name from NameD, and
        /// communicationItem from the version-specific column.
        /// </summary>
        public struct ParameterEntry
        {
            public string Id;
            public string communicationItem;
            public string name;
            public string Value;

        }
    }

    /// <summary>
    /// Snapshot of a loaded file: its header values plus the rows of its Parameter table, where row
    /// 0 holds the column names and each later row holds one parameter's cells in that order.
    /// Because the type is [Serializable] and has no data-contract attributes,
    /// DataContractSerializer writes all of its fields, including the auto-property backing fields,
    /// and does not run the constructor when reading it back.
    /// </summary>
    [Serializable]
    public class ProcessedLoadedFile{
       
        public string database { get; set; }
        public List<List<string>> lilisParameterItems;
        public int fileVersion { get; set; }
        public bool state { get; set; }
        public string version { get; set; }
        /// <param name="HeaderData"></param>
        /// <param name="lilisParameterItems"></param>
        public ProcessedLoadedFile(CTroHeaderData HeaderData , List<List<string>> lilisParameterItems)
        {
      
            this.database = HeaderData.database;
            this.fileVersion = HeaderData.fileVersion;
            this.state = HeaderData.state;
            this.version = HeaderData.version;
            this.lilisParameterItems = lilisParameterItems;
        }
    }

    /// <summary>
    /// Static helpers around the snapshot file: the load event writes it, LoadProcessedFile reads
    /// it, and the remaining methods turn its rows into the list of parameters to import.
    /// </summary>
    public class LoadFile {

        public static string m_sPathLoadedFileBinaryDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
        /// <summary>
        /// FileMode.Create, used when saving, does not create the folder, so saving throws
        /// DirectoryNotFoundException if the TV4 folder is absent.
        /// </summary>
        public static string m_sPathLoadedFileBinary = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\LoadedFileBinary.bin";
        
        /// <summary>
        /// Wird ausgeführt wenn eine Datei nach "Datei -> Laden" gewählt wird
        /// und triggert im Folge das SaveLoadedFile; beim einlesen des Backups ebenso
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void StartLoadFileEvent(object sender, EventArgs e)
        {
            // The cast expects a CFileOperationEventArgs; any other EventArgs throws
            // InvalidCastException.
            CTroFile stFileManager = ((CFileOperationEventArgs)e).troFile;

            SavePreProcessedLoadedFile(stFileManager);

         

        }
        /// <summary>
        /// Wird ausegführt wenn beim Drücken von "Datei -> Speichern" Datei zuvor geladen wurde. Ist beim erst-import so nicht der fall, also besser outputfile-event abfangen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void SaveFileEvent(object sender, EventArgs e)
        {
            CTroFile stFileManager = ((CFileOperationEventArgs)e).troFile;
        }

        /// <summary>
        /// Appends, for each table named "Parameter", its column names as one row and then each of
        /// its rows in order; columns Item, Value, StateEx with two rows give three lists. The
        /// result then overwrites the snapshot file. If there is no Parameter table, the snapshot
        /// holds an empty row list, and the helpers below throw when they index row 0.
        /// </summary>
        private static void SavePreProcessedLoadedFile(CTroFile stFileManager)
        {
            List<List<String>> lilisParameterItems = new List<List<string>>();

            foreach (CTurboDataTable table in stFileManager.dataSet.tables)
            {

                if (table.name == "Parameter")
                {
                    List<string> lstrColumnNames = new List<string>();
                    foreach (string column in table.columns)
                    {
                        lstrColumnNames.Add(column);
                    }
                    lilisParameterItems.Add(lstrColumnNames);
                    for (int row = 0; row < table.rowCount; row++)
                    {
                        List<string> lstrParameter = new List<string>();
                        lstrParameter.AddRange(table.getRow(row).ToList());
                        lilisParameterItems.Add(lstrParameter);
                    }
                }
               
            }

            ProcessedLoadedFile LoadedFileRepr = new ProcessedLoadedFile(stFileManager.headerData,lilisParameterItems);

            
            
            // FileMode.Create truncates any earlier snapshot, so it is replaced, not merged. A
            // SerializationException is swallowed and can leave a partial file that
            // LoadProcessedFile then returns as null; other exceptions propagate after finally
            // closes the stream.
            FileStream streamBinaryFile = new FileStream(m_sPathLoadedFileBinary, FileMode.Create);
            DataContractSerializer formatter = new DataContractSerializer(typeof(ProcessedLoadedFile));
            try
            {
                formatter.WriteObject(streamBinaryFile, LoadedFileRepr);
            }
            catch (SerializationException)
            {
            }
            finally
            {
                streamBinaryFile.Close();
            }
            
        }

        /// <summary>
        /// Returns the snapshot, or null when the file is missing or reading it raises a
        /// SerializationException, so callers must check for null.
        /// </summary>
        public static ProcessedLoadedFile LoadProcessedFile()
        {
            
            DataContractSerializer formatter = new DataContractSerializer(typeof(ProcessedLoadedFile));
            ProcessedLoadedFile LoadedFileRepr = null;

            if (File.Exists(LoadFile.m_sPathLoadedFileBinary))
            {
                FileStream streamBinaryFile = new FileStream(m_sPathLoadedFileBinary, FileMode.Open);


                try
                {
                    formatter = new DataContractSerializer(typeof(ProcessedLoadedFile));
                    LoadedFileRepr = (ProcessedLoadedFile)formatter.ReadObject(streamBinaryFile);
                }
                catch (SerializationException)
                {
                }
                finally
                {
                    streamBinaryFile.Close();
                }

            }

            

            return LoadedFileRepr;
        }

       /// <summary>
       /// Returns the Item cell of every row whose StateEx cell is exactly "edit", in row order and
       /// keeping duplicates. Column positions come from row 0: a missing column leaves its index
       /// at 0, and a name listed twice uses its last position. For example, header [Item, Value,
       /// StateEx] with rows [P1, 5, edit] and [P2, 3, ""] gives [P1].
       /// </summary>
       public static List<String> GetListOfEditedItems(ProcessedLoadedFile LoadedFileRepr)
        {
            
            int iIndexOfItemId = 0;
            int iIndexOfStateExColumn = 0;

            List<string> lstrEditedIds = new List<string>();
            
            for(int i=0; i<LoadedFileRepr.lilisParameterItems[0].Count;i++)
            {
                if (LoadedFileRepr.lilisParameterItems[0][i] == "StateEx")
                {
                    iIndexOfStateExColumn = i;
                }
                else if (LoadedFileRepr.lilisParameterItems[0][i] == "Item")
                {
                    iIndexOfItemId = i;
                }
            }

            // Row 0 is visited too, but when the StateEx column exists its header cell reads
            // "StateEx" and never matches. A row with fewer cells than a chosen index throws
            // ArgumentOutOfRangeException.
            foreach (var listParameterItem in LoadedFileRepr.lilisParameterItems)
            {
                if(listParameterItem[iIndexOfStateExColumn] == "edit")
                {
                    lstrEditedIds.Add(listParameterItem[iIndexOfItemId]);
                }
            }
            
            return lstrEditedIds;
        }

        /// <summary>
        /// Parses like CommonFunctions.AltesSPPDictionaryErzeugen but takes the full file path;
        /// entries are keyed by the SPP_ID text, and a repeated one throws ArgumentException.
        /// </summary>
        public static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath, string sModule, string sVersion)
        {
            
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator xpi = nav.Select( string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModule, sVersion));
            Dictionary<string, DB_ENTRY> AltesSPPDictionary = new Dictionary<string, DB_ENTRY>();

            while (xpi.MoveNext())
            {
                DB_ENTRY db = new DB_ENTRY();
                XPathNodeIterator xpiChild = xpi.Current.SelectChildren(XPathNodeType.Element);
                while (xpiChild.MoveNext())
                {
                    if (string.Compare(xpiChild.Current.Name, "Position") == 0)
                        db.nPos = Convert.ToInt32(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Typ_SPP") == 0)
                        db.strType = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "Online-Read") == 0)
                        db.bOnlineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Read") == 0)
                        db.bOfflineRead = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Write") == 0)
                        db.bOnlineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Offline-Write") == 0)
                        db.bOfflineWrite = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "Online-Reset") == 0)
                        db.bOnlineReset = Convert.ToBoolean(xpiChild.Current.Value);
                    else if (string.Compare(xpiChild.Current.Name, "SPP_ID") == 0)
                        db.strSPP_ID = xpiChild.Current.Value;
                    else if (string.Compare(xpiChild.Current.Name, "ID") == 0)
                        db.strID = xpiChild.Current.Value;
                }
                int nSubType = db.strType.IndexOf(':');
                if (nSubType == -1)
                {
                    db.strSubType = "";
                }
                else
                {
                    db.strSubType = db.strType.Substring(nSubType + 1);
                    db.strType = db.strType.Substring(0, nSubType);
                }

                AltesSPPDictionary.Add(db.strSPP_ID, db);

            }

            return AltesSPPDictionary;
        }

        /// <summary>
        /// Takes the distinct Item ids of the snapshot's data rows and keeps those that match
        /// _PARAMETER entries of Old422.xml with a column for the snapshot's version. Throws if the
        /// snapshot has no Item column.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetParameterListFromLoadedFile(IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo, ProcessedLoadedFile LoadedFileRepr)
        {
            List<CommonFunctions.ParameterEntry> lpeParameters = new List<CommonFunctions.ParameterEntry>();
            
            // [ParameterId, ParameterInfo-> value]
            Dictionary<string, CommonFunctions.ParameterEntry> DicOfImportedParameters = new Dictionary<string, CommonFunctions.ParameterEntry>();
            List<string> lItemIdListOfLoadedFile = GetIdListOfLoadedFile(LoadedFileRepr);

            lpeParameters = GenerateImportedParameterListFromIdListAndOldXML(a_applicationInfo, LoadedFileRepr,lItemIdListOfLoadedFile);


            return lpeParameters;
        }

        /// <summary>
        /// Row 0 is skipped as the header, and each id is kept only at its first appearance, in row
        /// order. List.Contains makes this quadratic in the number of rows.
        /// </summary>
        public static List<string> GetIdListOfLoadedFile(ProcessedLoadedFile LoadedFileRepr)
        {
            List<string> lItemIdListOfLoadedFile = new List<string>();
            int iColumnIndexOfItem = GetColumnIndexOfItemIdInLoadedFileLines(LoadedFileRepr);

            //start on 1 because 0 -> columnHeader
            for (int i=1; i < LoadedFileRepr.lilisParameterItems.Count; i++)
            {
                //I know it's redundant, but this is just for safety => may occur that one id is in the file twice, we just want to have a object list that returns one arg out of all possibilities
                if (!lItemIdListOfLoadedFile.Contains(LoadedFileRepr.lilisParameterItems[i][iColumnIndexOfItem]))
                {
                    lItemIdListOfLoadedFile.Add(LoadedFileRepr.lilisParameterItems[i][iColumnIndexOfItem]);
                }
            }
            return lItemIdListOfLoadedFile;
        }
            

        /// <summary>
        /// Returns the first header cell named exactly "Item"; if there is none, it throws a plain
        /// Exception that aborts GetIdListOfLoadedFile and its callers.
        /// </summary>
        private static int GetColumnIndexOfItemIdInLoadedFileLines(ProcessedLoadedFile LoadedFileRepr)
        {
            for(int i=0; i< LoadedFileRepr.lilisParameterItems[0].Count; i++)
                if (LoadedFileRepr.lilisParameterItems[0][i] == "Item")
                {
                    return i;
                }
            throw new Exception("Spalte \"Item\" konnte nicht gefunden werden");
            
        }

        private static List<CommonFunctions.ParameterEntry> GenerateImportedParameterListFromIdListAndOldXML(IXRIRIO.CoreObjects.IApplicationInfo a_applicationInfo, ProcessedLoadedFile LoadedFileRepr, List<string> IdListOfLoadedFile)
        {
            
            // ToString() on the application's "ModuleDirectory" value gives the folder that holds
            // Old422.xml.
            string strFile = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml";

            // The communication column is chosen by the snapshot's version: version "3" selects
            // child elements named _SDC_KTSPP_3.
            string SDC_KTSPPVersion = string.Format("_SDC_KTSPP_{0}", LoadedFileRepr.version);
            
            XPathDocument doc = new XPathDocument(strFile);
            XPathNavigator nav = doc.CreateNavigator();
            // Selects each _PARAMETER element directly below the root, whatever the root is named.
            XPathNodeIterator xpi = nav.Select("/*/_PARAMETER");
            
            return GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(xpi, SDC_KTSPPVersion, IdListOfLoadedFile);
        }
        
        /// <summary>
        /// Turns each _PARAMETER element into a ParameterEntry and keeps it only if its ID is among
        /// the loaded ids and it has a child named sSDCColumnIdentifier. An empty child of that
        /// name yields "" rather than null and is kept. The result follows the XML order, not the
        /// loaded file's order; ids missing from the XML are dropped, and an ID listed twice in the
        /// XML gives two entries.
        /// </summary>
        private static List<CommonFunctions.ParameterEntry> GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(XPathNodeIterator xpi, string sSDCColumnIdentifier, List<string> IdListOfLoadedFile)
        {
            List<CommonFunctions.ParameterEntry> lpeListOfNecessaryPARAMETERItemsWithCommunicationItem = new List<CommonFunctions.ParameterEntry>();
            while (xpi.MoveNext())
            {
                
                CommonFunctions.ParameterEntry db = new CommonFunctions.ParameterEntry();
                db.communicationItem = null;
                XPathNodeIterator xpiChild = xpi.Current.SelectChildren(XPathNodeType.Element);
                while (xpiChild.MoveNext())
                {
                    if (string.Compare(xpiChild.Current.Name, sSDCColumnIdentifier) == 0)
                        db.communicationItem = xpiChild.Current.Value;
                        
                    else if (string.Compare(xpiChild.Current.Name, "NameD") == 0)
                        db.name = xpiChild.Current.Value;

                    else if (string.Compare(xpiChild.Current.Name, "ID") == 0)
                        db.Id = xpiChild.Current.Value;
                }

                if (IdListOfLoadedFile.Contains(db.Id))
                {
                    if(db.communicationItem != null)
                    {
                        lpeListOfNecessaryPARAMETERItemsWithCommunicationItem.Add(db);
                    }
                    
                }

                
            }
            return lpeListOfNecessaryPARAMETERItemsWithCommunicationItem;
        }
    }
}
