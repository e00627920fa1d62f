/*
 * Reads XML parameter tables into dictionaries of DB_ENTRY and patches a version byte into a
 * controller image. Both dictionary builders select every element at a path built from the module
 * name and version. They copy the known child elements into an entry, split the type at its first
 * colon and key the entry by its SPP_ID, as an int in one and as text in the other.
 * ProcessedLoadedFile is the serializable snapshot of a loaded file's header and parameter rows;
 * LoadFile writes and reads it, and the version patch reads its version.
 */
using IXRIRIO.BaseDeviceCommunication;
using IXRIRIO.CoreObjects;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace TrovisDllGemeinsameKlassen
{
    public static class CommonFunctions
    {
        /// <summary>
        /// One parameter from the XML parameter table. Id and name come from the ID and NameD
        /// elements, and communicationItem comes from the column for the file's version; no code
        /// here fills Value.
        /// </summary>
        public struct ParameterEntry
        {
            public string Id;
            public string communicationItem; 
            public string name;
            public string Value; //*für value in der parameterliste
        }
        /// <summary>
        /// Reads KTSPP{module}.xml from the parent folder of sModulePath. For module "X" and
        /// version "3" it reads KTSPPX.xml and selects /_KTSPPX/SSP_SPP_X_3, making one DB_ENTRY
        /// per matching element. A non-numeric SPP_ID or Position throws FormatException, and a
        /// repeated SPP_ID throws ArgumentException from Dictionary.Add.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> SPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {

            string sPath = sModulePath + @"\..\";
            string sSSPFile = string.Format("KTSPP{0}.xml", sModuleName);
            string sRoot = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);

            XPathDocument doc = new XPathDocument(sPath + sSSPFile);
            XPathNodeIterator xpi = doc.CreateNavigator().Select(sRoot);

            Dictionary<int, DB_ENTRY> dictKTSPP = new Dictionary<int, DB_ENTRY>();

            Dictionary<int, List<int>> dictKTMSPDEntries = new Dictionary<int, List<int>>();

            while (xpi.MoveNext())
            {
                DB_ENTRY entry = new DB_ENTRY();

                XPathNodeIterator xpi2 = xpi.Current.SelectChildren(System.Xml.XPath.XPathNodeType.Element);

                while (xpi2.MoveNext())
                {
                    // Names are compared ordinally and case-sensitively. Child elements with other
                    // names are ignored, and a later duplicate child overwrites the earlier value.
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
                        // Convert.ToBoolean accepts "True" or "False" in any letter case and
                        // throws FormatException for other text, such as "1".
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

                // "A:B" becomes type "A" with subtype "B". Only the first colon splits, so "A:B:C"
                // gives subtype "B:C"; without a colon the subtype is an empty string.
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

                dictKTSPP.Add(Convert.ToInt32(entry.strSPP_ID), entry);

                // Groups SPP IDs by Position within this call: entries with Position 4 and SPP_IDs
                // 10 and 11 give key 4 mapped to [10, 11].
                if (dictKTMSPDEntries.ContainsKey(entry.nPos))
                {
                    dictKTMSPDEntries[entry.nPos].Add(int.Parse(entry.strSPP_ID));
                }
                else
                {
                    List<int> li = new List<int>();
                    li.Add(int.Parse(entry.strSPP_ID));

                    dictKTMSPDEntries.Add(entry.nPos, li);
                }

            }

            return dictKTSPP;
        }
        /// <summary>
        /// Same parsing as SPPDictionaryErzeugen, with three differences: the file is
        /// OldKTSPP422.xml directly inside sModulePath, the key stays the SPP_ID text, and no
        /// grouping by position is built.
        /// </summary>
        public static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {
            string sPath = sModulePath + @"\OldKTSPP422.xml";
            string sRoot = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);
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

        /// <summary>
        /// Writes the loaded file's version, parsed as a decimal byte, into index 1578 of the byte
        /// array in Regler's field aDatentraegerabbild, which is found by reflection. GetField
        /// returns null, and the call then throws, if T has no public field of that name.
        /// byte.Parse throws for non-numeric text or values outside 0 to 255.
        /// </summary>
        public static void CopyFWVersionManuallyIntoReglerabbild<T>(ref T Regler, ProcessedLoadedFile LoadedFileRepr)
        {
            int iFW_Version = 1578;
            Type TypeOfRegler = typeof(T);

            // GetValue hands back the array reference, so the write on the next line changes the
            // same array that Regler's field refers to.
            object o = TypeOfRegler.GetField("aDatentraegerabbild").GetValue(Regler);
            (o as byte[])[iFW_Version] = byte.Parse(LoadedFileRepr.version);
            TypeOfRegler.GetField("aDatentraegerabbild").SetValue(Regler, o);
        }
    }
}


namespace TrovisDllGemeinsameKlassen
{
    /// <summary>
    /// Carries the header values copied from CTroHeaderData plus the parameter rows; LoadFile
    /// persists it with BinaryFormatter.
    /// </summary>
    [Serializable()]
    /// <summary>
    /// Why a class? changing attributes causes deserialization,
    /// which fails if the file is formatted for another version
    /// fewer exceptions because of that
    /// </summary>
    public class ProcessedLoadedFile
    {
        public string database { get; set; } // Muss ab sofort 1 sein
        public int fileVersion { get; set; } //1 für die Version, die auch die Seriennummer enthält
        public bool state { get; set; } //falsch, bis Datensatz in Regler gemacht wird und wahr wenn Regler bestätigt
        public string version { get; set; } //SDC Version die kompatibel sein muss. Ändert sich eigentlich selten

        /// <summary>
        /// Row 0 holds the column titles of the Parameter table, and each later list holds one row
        /// of cell text, as SavePreProcessedLoadedFile builds it. LoadFile finds columns such as
        /// "Item" and "StateEx" by their index in row 0.
        /// </summary>
        public List<List<string>> lilisParameterItems;

        /// <summary>
        /// Keeps the given list itself rather than a copy, so later changes to that list show here.
        /// </summary>
        public ProcessedLoadedFile(CTroHeaderData HeaderData, List<List<string>> lilisParameterItems)
        {
            this.database = HeaderData.database;
            this.fileVersion = HeaderData.fileVersion;
            this.state = HeaderData.state;
            this.version = HeaderData.version;
            this.lilisParameterItems = lilisParameterItems;

        }
    }
}
