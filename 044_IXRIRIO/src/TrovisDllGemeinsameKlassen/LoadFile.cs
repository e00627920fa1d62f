/*
 * Saves the Parameter table of a file being loaded as a serialized snapshot on disk, then reads
 * that snapshot back to derive edited items, item IDs and parameter entries. StartLoadFileEvent
 * receives a CFileOperationEventArgs and flattens each table named Parameter into rows of strings,
 * header row first. It writes these rows, together with the header data, through
 * DataContractSerializer to one fixed file under local application data. LoadProcessedFile reads
 * that file back. The remaining methods take its result and treat row 0 as column titles and every
 * later row as values. GetParameterListFromLoadedFile joins the loaded Item IDs against the
 * _PARAMETER elements of Old422.xml in the module directory.
 */
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using IXRIRIO.SdcMemoryModuleKT;
using System.Xml.XPath;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace TrovisDllGemeinsameKlassen
{
    public class LoadFile
    {

        /// <summary>
        /// This folder is not created here; the FileStream in SavePreProcessedLoadedFile throws
        /// DirectoryNotFoundException if it does not exist.
        /// </summary>
        public static string m_sPathLoadedFileBinaryDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                  "\\LandeBex\\TV4\\";
        /// <summary>
        /// A single fixed snapshot file: each load overwrites the previous one, and
        /// LoadProcessedFile reads whatever was written last.
        /// </summary>
        public static string m_sPathLoadedFileBinary = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                          "\\LandeBex\\TV4\\LoadedFileBinary.bin";
        /// <summary>
        /// Handler for a load event. e must be a CFileOperationEventArgs whose troFile is a
        /// CTroFile, otherwise the casts throw InvalidCastException.
        /// </summary>
        public static void StartLoadFileEvent(object sender, EventArgs e)
        {
            CTroFile StFileManager = (CTroFile)((CFileOperationEventArgs)e).troFile;
            SavePreProcessedLoadedFile(StFileManager);
        }

        public static void SaveFileEvent(object sender, EventArgs e)
        {
            CTroFile StFileManager = (CTroFile)((CFileOperationEventArgs)e).troFile;


        }

        /// <summary>
        /// Flattens every table named exactly "Parameter" into lilistAllLines: one row of column
        /// titles, then one list per data row. With two such tables, the second header row follows
        /// the first table's data. With none, the list stays empty, and readers that index row 0
        /// will throw.
        /// </summary>
        private static void SavePreProcessedLoadedFile(CTroFile stFileManager)
        {
            List<List<string>> lilistAllLines = new List<List<string>>();
            foreach (CTurboDataTable curTable in stFileManager.dataSet.tables)
            {
                if (curTable.name == "Parameter")
                {
                   List<string> liTitle = new List<string>();
                    foreach (string sTitle in curTable.columns)
                    {
                        liTitle.Add(sTitle);
                    }
                    lilistAllLines.Add(liTitle);
                    for (int i = 0; i < curTable.rowCount; i++)
                    {
                        List<string> liTableRow = new List<string>();
                        // ToList builds a new list, so each snapshot row holds its own copy of the
                        // cells.
                        liTableRow.AddRange(curTable.getRow(i).ToList());
                        lilistAllLines.Add(liTableRow);
                    }
                }
                
            }
            var serializableElements = new ProcessedLoadedFile(stFileManager.headerData, lilistAllLines);
            // FileMode.Create truncates an existing snapshot before writing.
            FileStream stLoadedFileBinary = new FileStream(m_sPathLoadedFileBinary, FileMode.Create);
            DataContractSerializer formatterLoadedFileBinary = new DataContractSerializer(typeof(ProcessedLoadedFile));

            // A SerializationException is caught and ignored, so the caller sees no error; the
            // finally block closes the stream on every path.
            try
            {
                formatterLoadedFileBinary.WriteObject(stLoadedFileBinary, serializableElements);
            }
            catch (SerializationException)
            {
            }
            finally
            {
                stLoadedFileBinary.Close();
            }
        }
        /// <summary>
        /// Returns the snapshot written by SavePreProcessedLoadedFile. Returns null when the file
        /// does not exist or its contents fail to deserialize with a SerializationException, so
        /// callers must handle null before passing the result on.
        /// </summary>
        public static ProcessedLoadedFile LoadProcessedFile()
        {
            FileStream stLoadedFileBinary;
            DataContractSerializer formatterLoadedFileBinary = new DataContractSerializer(typeof(ProcessedLoadedFile));


            ProcessedLoadedFile LoadedFileRepr = null;
            if (File.Exists(m_sPathLoadedFileBinary))
            {
                stLoadedFileBinary = new FileStream(m_sPathLoadedFileBinary, FileMode.Open);
                try
                {
                    formatterLoadedFileBinary = new DataContractSerializer(typeof(ProcessedLoadedFile));
                    LoadedFileRepr = (ProcessedLoadedFile)formatterLoadedFileBinary.ReadObject(stLoadedFileBinary);
                }
                catch (SerializationException)
                {
                }
                finally
                {
                    stLoadedFileBinary.Close();
                }
            }
            return LoadedFileRepr;
        }

        /// <summary>
        /// Returns the Item value of each row whose StateEx cell is exactly "edit"; duplicates are
        /// kept, unlike in GetIdListOfLoadedFile. Column positions come from header row 0, and a
        /// missing column leaves its index at 0. The loop also visits the header row, which
        /// normally fails the test because its cell holds the column title. Example: header [Item,
        /// StateEx] with rows [P1, edit] and [P2, ok] gives [P1].
        /// </summary>
        public static List<string> GetListOfEditedItems(ProcessedLoadedFile LoadedFileRepr)
        {
            int inxColumnItem = 0;
            int inxColumnStateEx = 0;
            List<string> liEditedItemsOfLoadedFile = new List<string>();
            for (int iColumn = 0; iColumn < LoadedFileRepr.lilisParameterItems[0].Count; iColumn++)
            {
                if (LoadedFileRepr.lilisParameterItems[0][iColumn] == "StateEx")
                {
                    inxColumnStateEx = iColumn;
                }
                else if (LoadedFileRepr.lilisParameterItems[0][iColumn] == "Item")
                {
                    inxColumnItem = iColumn;
                }
            }


            foreach (List<string> liColumn in LoadedFileRepr.lilisParameterItems)
            {
                if (liColumn[inxColumnStateEx]=="edit")
                {
                    liEditedItemsOfLoadedFile.Add(liColumn[inxColumnItem]);
                }
            }
            return liEditedItemsOfLoadedFile;
        }

        /// <summary>
        /// Variant of CommonFunctions.AltesSPPDictionaryErzeugen that takes the full XML path. The
        /// two-part XPath concatenates to the same /_KTSPP{module}/SSP_SPP_{module}_{version}
        /// expression. Keys are the SPP_ID text, and a duplicate makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath, string sModule, string sVersion)
        {
            XPathDocument xpdSSPDocument = new XPathDocument(sPath);
            XPathNavigator xpnSSPNavigator = xpdSSPDocument.CreateNavigator();
            string sSPPNodesXPath = string.Format("/_KTSPP{0}/", sModule)+ string.Format("SSP_SPP_{0}_{1}", sModule, sVersion);
            XPathNodeIterator xpiSPPNodesOfSectorX = xpnSSPNavigator.Select(sSPPNodesXPath);
            Dictionary<string, DB_ENTRY> dicSppDictionary = new Dictionary<string, DB_ENTRY>();

            while (xpiSPPNodesOfSectorX.MoveNext())
            {
                DB_ENTRY stCurrentEntry = new DB_ENTRY();
                XPathNodeIterator xpiSPPSubNodes = xpiSPPNodesOfSectorX.Current.SelectChildren(XPathNodeType.Element);
                while (xpiSPPSubNodes.MoveNext())
                {
                    if (string.Compare(xpiSPPSubNodes.Current.Name, "Position") == 0)
                        stCurrentEntry.nPos = Convert.ToInt32(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Typ_SPP") == 0)
                        stCurrentEntry.strType = xpiSPPSubNodes.Current.Value;
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Online-Read") == 0)
                        stCurrentEntry.bOnlineRead = Convert.ToBoolean(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Offline-Read") == 0)
                        stCurrentEntry.bOfflineRead = Convert.ToBoolean(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Online-Write") == 0)
                        stCurrentEntry.bOnlineWrite = Convert.ToBoolean(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Offline-Write") == 0)
                        stCurrentEntry.bOfflineWrite = Convert.ToBoolean(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "Online-Reset") == 0)
                        stCurrentEntry.bOnlineReset = Convert.ToBoolean(xpiSPPSubNodes.Current.Value);
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "SPP_ID") == 0)
                        stCurrentEntry.strSPP_ID = xpiSPPSubNodes.Current.Value;
                    else if (string.Compare(xpiSPPSubNodes.Current.Name, "ID") == 0)
                        stCurrentEntry.strID = xpiSPPSubNodes.Current.Value;
                }

                // Splits at the first colon into type and subtype, e.g. "A:B" gives "A" and "B".
                int indexOfSeparator = stCurrentEntry.strType.IndexOf(':');
                if (indexOfSeparator == -1)
                {
                    stCurrentEntry.strSubType = "";
                }
                else
                {
                    stCurrentEntry.strSubType = stCurrentEntry.strType.Substring(indexOfSeparator + 1);
                    stCurrentEntry.strType = stCurrentEntry.strType.Substring(0, indexOfSeparator);

                }
                dicSppDictionary.Add(stCurrentEntry.strSPP_ID, stCurrentEntry);

            }
            return dicSppDictionary;
        }
        /// <summary>
        /// Two-step join. It first collects the distinct Item IDs from the snapshot. It then keeps
        /// each _PARAMETER definition whose ID is among them and that has an element for the
        /// snapshot's version column. The result follows XML document order, not snapshot row
        /// order.
        /// </summary>
        public static List<CommonFunctions.ParameterEntry> GetParameterListFromLoadedFile(IApplicationInfo a_applicationInfo,ProcessedLoadedFile LoadedFileRepr)
        {
            List<CommonFunctions.ParameterEntry> liParameterEntry = new List<CommonFunctions.ParameterEntry>();
            Dictionary<string, CommonFunctions.ParameterEntry> diParameterItems = new Dictionary<string, CommonFunctions.ParameterEntry>();

            List<string> liIdOfLoadedFile = GetIdListOfLoadedFile(LoadedFileRepr);


            liParameterEntry = GenerateImportedParameterListFromIdListAndOldXML(a_applicationInfo,LoadedFileRepr,liIdOfLoadedFile);

            return liParameterEntry;
        }

        /// <summary>
        /// Skips row 0, the header, and returns each Item value once in first-seen order, e.g.
        /// items P1, P2, P1 give [P1, P2]. Calling Contains on a List makes this quadratic in the
        /// row count.
        /// </summary>
        public static List<string> GetIdListOfLoadedFile(ProcessedLoadedFile LoadedFileRepr)
        {
            List<string> liResult = new List<string>();
            int inxId = GetColumnIndexOfItemIdInLoadedFileLines(LoadedFileRepr);
            for (int i = 1; i < LoadedFileRepr.lilisParameterItems.Count; i++)
            {
                if (!liResult.Contains(LoadedFileRepr.lilisParameterItems[i][inxId]))
                {
                    liResult.Add(LoadedFileRepr.lilisParameterItems[i][inxId]);
                }
            }
            return liResult;
        }
        /// <summary>
        /// Unlike in GetListOfEditedItems, a missing Item column is an error here rather than index
        /// 0; the first matching title wins.
        /// </summary>
        private static int GetColumnIndexOfItemIdInLoadedFileLines(ProcessedLoadedFile LoadedFileRepr)
        {
            for (int i = 0; i < LoadedFileRepr.lilisParameterItems[0].Count; i++)
                if (LoadedFileRepr.lilisParameterItems[0][i] == "Item")
                {
                    return i; 
                };
            throw new Exception("Spalte \"Item\" konnte nicht gefunden werden");
        }

        private static List<CommonFunctions.ParameterEntry> GenerateImportedParameterListFromIdListAndOldXML(IApplicationInfo a_applicationInfo, ProcessedLoadedFile LoadedFileRepr, List<string> IdListOfLoadedFile)
        {
            string sXMLPath = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\" + "Old422.xml";
            string sSDCColumnIdentifier = string.Format("_SDC_KTSPP_{0}", LoadedFileRepr.version);
            XPathDocument xpdDocument = new XPathDocument(sXMLPath);
            XPathNavigator xpnNavigator = xpdDocument.CreateNavigator();
            XPathNodeIterator xpiNodes = xpnNavigator.Select("/*/_PARAMETER");
            return GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(xpiNodes, sSDCColumnIdentifier, IdListOfLoadedFile);
        }

        /// <summary>
        /// For each _PARAMETER node, copies the version column, NameD and ID children into a
        /// ParameterEntry; Value is left unset. An entry is kept only if its ID is in
        /// IdListOfLoadedFile and the version column element exists. A version element that exists
        /// but is empty yields "" and is kept.
        /// </summary>
        private static List<CommonFunctions.ParameterEntry> GenerateListOfNecessaryPARAMETERItemsWithCommunicationItem(XPathNodeIterator xpi, string sSDCColumnIdentifier, List<string> IdListOfLoadedFile)
        {
            List<CommonFunctions.ParameterEntry> liResult = new List<CommonFunctions.ParameterEntry>();
            while (xpi.MoveNext())
            {
                var stCurrentEntry = new CommonFunctions.ParameterEntry();
                XPathNodeIterator xpiSubNodes = xpi.Current.SelectChildren(XPathNodeType.Element);
                while (xpiSubNodes.MoveNext())
                {
                    // Names are compared case-sensitively, and a later duplicate child overwrites
                    // an earlier one.
                    if (string.Compare(xpiSubNodes.Current.Name, sSDCColumnIdentifier) == 0)
                        stCurrentEntry.communicationItem = xpiSubNodes.Current.Value;
                    else if (string.Compare(xpiSubNodes.Current.Name, "NameD") == 0)
                        stCurrentEntry.name = xpiSubNodes.Current.Value;
                    else if (string.Compare(xpiSubNodes.Current.Name, "ID") == 0)
                        stCurrentEntry.Id = xpiSubNodes.Current.Value;
                }
                if (IdListOfLoadedFile.Contains(stCurrentEntry.Id))
                {
                    if (stCurrentEntry.communicationItem!=null)
                        liResult.Add(stCurrentEntry);
                }
                    
            }
            return liResult;
        }
    }
}
