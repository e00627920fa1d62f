/*
 * Turns SPP definition XML into lookup tables of DB_ENTRY records, and writes a version byte into
 * a controller image. Both dictionary builders select every element at
 * /_KTSPP{module}/SSP_SPP_{module}_{version}. For each one they copy the known child elements into
 * a fresh DB_ENTRY, split its type at the first colon into type and subtype, and insert the entry
 * keyed by SPP_ID. SPPDictionaryErzeugen reads KTSPP{module}.xml from the parent of the module
 * path and keys by integer. AltesSPPDictionaryErzeugen reads a fixed file inside the module path
 * and keys by the SPP_ID text. ParameterEntry is the record that LoadFile fills from parameter
 * XML.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.SdcMemoryModuleKT;
using System.Reflection;
using System.Xml.XPath;
using IXRIRIO.TurboDataSet;
using System;
using IXRIRIO.TroFileManager;
using IXRIRIO.CoreObjects;
using System.Runtime.InteropServices;

namespace TrovisDllGemeinsameKlassen
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Plain value record; LoadFile fills Id, communicationItem and name from the ID,
        /// version-specific SDC and NameD child elements of a _PARAMETER node.
        /// </summary>
        public struct ParameterEntry
        {
            public string Id;
            public string communicationItem;
            public string name;
            public string Value;
        }
        /// <summary>
        /// Builds a dictionary of all SPP entries for one module and version, keyed by SPP_ID
        /// parsed as an integer. The XML file is loaded again on every call, and nothing is cached.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> SPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {
            // Appending "/../" points at the parent directory of sModulePath, e.g. module path
            // C:\m\X with module name X gives C:\m\X/../KTSPPX.xml.
            string sSPPXMLPath = sModulePath + "/../";
            string sSPPXMLFilename = string.Format("KTSPP{0}.xml", sModuleName);
            // Example: module "X" and version "2" select /_KTSPPX/SSP_SPP_X_2. Each matched
            // element becomes one SPP entry, and a path that matches nothing yields an empty
            // dictionary.
            string sSPPNodesXPath = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);
            XPathDocument xpdSSPDocument = new XPathDocument(sSPPXMLPath + sSPPXMLFilename);
            XPathNavigator xpnSSPNavigator = xpdSSPDocument.CreateNavigator();
            XPathNodeIterator xpiSPPNodes = xpnSSPNavigator.Select(sSPPNodesXPath);
            Dictionary<int, DB_ENTRY> dicSppDictionary = new Dictionary<int, DB_ENTRY>();
            Dictionary<int, List<int>> dicSppEntsprPos = new Dictionary<int, List<int>>();
            while (xpiSPPNodes.MoveNext())
            {
                DB_ENTRY stCurrentEntry = new DB_ENTRY();
                XPathNodeIterator xpiSPPSubNodes = xpiSPPNodes.Current.SelectChildren(XPathNodeType.Element);
                while (xpiSPPSubNodes.MoveNext())
                {
                    // Children are matched by exact, case-sensitive name, unknown elements are
                    // ignored, and a repeated element overwrites the earlier value.
                    // Convert.ToBoolean accepts only "true" or "false" in any case, so a value
                    // such as "1" throws FormatException.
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
                // Relies on Typ_SPP having been read. Splits at the first colon: "A:B:C" gives
                // strType "A" and strSubType "B:C"; without a colon the subtype is the empty
                // string.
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
                // SPP_ID must be numeric and unique within the selection; a duplicate makes
                // Dictionary.Add throw ArgumentException and aborts the whole build.
                dicSppDictionary.Add(Convert.ToInt32(stCurrentEntry.strSPP_ID), stCurrentEntry);
                if (dicSppEntsprPos.ContainsKey(stCurrentEntry.nPos))
                {
                    dicSppEntsprPos[stCurrentEntry.nPos].Add(Int32.Parse(stCurrentEntry.strSPP_ID));
                }
                else
                {
                    List<int> sppList = new List<int>();
                    sppList.Add(Int32.Parse(stCurrentEntry.strSPP_ID));
                    dicSppEntsprPos.Add(stCurrentEntry.nPos, sppList);
                }
            }
            return dicSppDictionary;
        }
        /// <summary>
        /// Same parsing as SPPDictionaryErzeugen, but it reads the fixed file OldKTSPP422.xml
        /// inside sModulePath and keys entries by the SPP_ID text as written. No numeric parsing
        /// happens, so "7" and "07" are distinct keys.
        /// </summary>
        public static Dictionary<string,DB_ENTRY> AltesSPPDictionaryErzeugen(string sModulePath, string sModuleName, string sVersion)
        {
            string sSPPXMLPath = sModulePath + "\\OldKTSPP422.xml";
            string sSPPNodesXPath = string.Format("/_KTSPP{0}/SSP_SPP_{0}_{1}", sModuleName, sVersion);
            XPathDocument xpdSSPDocument = new XPathDocument(sSPPXMLPath);
            XPathNavigator xpnSSPNavigator = xpdSSPDocument.CreateNavigator();
            XPathNodeIterator xpiSPPNodes = xpnSSPNavigator.Select(sSPPNodesXPath);
            Dictionary<string, DB_ENTRY> dicSppDictionary = new Dictionary<string, DB_ENTRY>();

            while (xpiSPPNodes.MoveNext())
            {
                DB_ENTRY stCurrentEntry = new DB_ENTRY();
                XPathNodeIterator xpiSPPSubNodes = xpiSPPNodes.Current.SelectChildren(XPathNodeType.Element);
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
                // A duplicate SPP_ID text throws ArgumentException from Dictionary.Add.
                dicSppDictionary.Add(stCurrentEntry.strSPP_ID, stCurrentEntry);
            }
            return dicSppDictionary;
        }
        /// <summary>
        /// Writes the loaded file's version into the controller image through reflection. T must
        /// have a public field named aDatentraegerabbild that holds a byte[]; otherwise GetField
        /// returns null and the call throws. The byte at offset 1578 is replaced by version parsed
        /// as a byte, so version must be a decimal integer from 0 to 255 or byte.Parse throws.
        /// </summary>
        public static void CopyFWVersionManuallyIntoReglerabbild<T>(ref T Regler, ProcessedLoadedFile LoadedFileRepr)
        {
            int iVersionIndex = 1578;
            System.Type t = typeof(T);
            object objReglerAbbild = t.GetField("aDatentraegerabbild").GetValue(Regler);

            (objReglerAbbild as byte[])[iVersionIndex] = byte.Parse(LoadedFileRepr.version);
            // The array was changed in place, so the change is already visible through the field;
            // SetValue stores the same array reference back.
            t.GetField("aDatentraegerabbild").SetValue(Regler, objReglerAbbild);
        }
    }
}
