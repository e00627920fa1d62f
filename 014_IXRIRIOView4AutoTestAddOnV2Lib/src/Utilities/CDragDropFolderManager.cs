/*
 * Loads drag-and-drop folder definitions from an XML configuration file and groups them into
 * modules keyed by module name. The constructor reads the DragAndDropFolder table, creates one
 * CModule per distinct ModuleKey, and builds a DragAndDropFolder for each row. Each folder is
 * filled with the ParameterList rows whose IdentParameterList number matches the folder's own.
 * Callers then resolve a module by name with GetReferenceOfCurrentModul and query its folders and
 * parameters by folder ID, folder Ident or parameter ID. All objects are built once in the
 * constructor and are read-only from outside afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    public class CDragDropFolderManager
    {
        /// <summary>
        /// One parameter entry of a folder. All properties are set in the constructor and cannot
        /// change afterwards.
        /// </summary>
        public class ItemParameter
        {
            public ItemParameter(int a_iIdx, int a_iID, string a_group, string a_comment, bool a_bVisible, string a_strIdentTranslateLang = "")
            {
                Index = a_iIdx;
                ID = a_iID;
                Group = a_group;
                Comment = a_comment;
                Visible = a_bVisible;
                IdentTranslateLang = a_strIdentTranslateLang;
            }

            // Index for order the content
            public int Index { get; private set; }
            // ID of the parameter
            public int ID { get; private set; }
            // Group of the parameter
            public string Group { get; private set; }
            // Comment for the parameter
            public string Comment { get; private set; }
            // If the parameter is visible inside the drag drop folder
            public bool Visible { get; private set; }

            /// <summary>
            /// Left as "" when the constructor is called without this argument.
            /// </summary>
            public string IdentTranslateLang { get; private set; }

            /// <summary>
            /// Parses a decimal or "0x"-prefixed hexadecimal string after trimming it, so " 42 "
            /// gives 42 and "0x1F" gives 31. An empty or whitespace-only string gives 0. Other text
            /// makes Convert.ToInt32 throw FormatException; in the manager's constructor that
            /// exception is caught by the outer handler and ends loading.
            /// </summary>
            public static int ConvertToInt(string a_strValue)
            {
                // The value can be in the format
                // - HEXADECIMAL : 0x
                // - DECIMAL
                string strValueUpper = a_strValue.Trim().ToUpper();
                if (!string.IsNullOrEmpty(strValueUpper))
                {
                    // The value has already been upper-cased, so both "0x" and "0X" prefixes match
                    // here.
                    if (strValueUpper.StartsWith("0X"))
                    {
                        string strHexValue = strValueUpper.Substring(2);
                        return Convert.ToInt32(strHexValue, 16);
                    }
                    else
                    {
                        return Convert.ToInt32(strValueUpper, 10);
                    }
                }
                return 0;
            }
        }

        // Folder into the drag drop tab
        public class DragAndDropFolder
        {
            // Range of Validity of a parameter
            public class RangeValidity
            {
                // Start part of the range
                public int Start { get; set; }
                // Stop part of the range
                public int Stop { get; set; }
            }

            /// <summary>
            /// The validity range is built from a single ValidityID value, so Start and Stop always
            /// hold the same parsed number.
            /// </summary>
            public DragAndDropFolder(int a_directoryID, string a_strIdent, string a_strValidityID, string a_strComment)
            {
                ID = a_directoryID;
                Ident = a_strIdent;
                Comment = a_strComment;

                // Range with a Start and a Stop with the same value
                Validity = new RangeValidity()
                {
                    Start = ItemParameter.ConvertToInt(a_strValidityID),
                    Stop = ItemParameter.ConvertToInt(a_strValidityID)
                };
            }

            public void Add(ItemParameter a_para)
            {
                // Duplicate IDs are not checked, so the same parameter ID can appear twice.
                // GetParameter then returns the earlier one.
                m_listPara.Add(a_para);
            }

            public ItemParameter GetParameter(int a_iID)
            {
                // Linear search in insertion order. It returns the first item with the ID, or null
                // when there is none.
                return m_listPara.FirstOrDefault(x => x.ID == a_iID);
            }

            public IList<ItemParameter> List
            {
                // Returns a read-only wrapper over the internal list, so callers can enumerate the
                // items but cannot add any.
                get { return m_listPara.AsReadOnly(); }
            }

            public bool ContainsID(int a_iID)
            {
                return GetParameter(a_iID) != null;
            }

            // ID of the folder
            public int ID { get; private set; }
            // Ident of the folder
            public string Ident { get; private set; }

            public RangeValidity Validity { get; private set; }
            // Comment for the drag and drop folder
            public string Comment { get; private set; }
            // List of parameter inside the folder
            private List<ItemParameter> m_listPara = new List<ItemParameter>();
        }

        // A module is a set of drag&drop
        public class CModule
        {
            public CModule(string a_strKey)
            {
                Key = a_strKey;
            }

            /// <summary>
            /// Folders are keyed by their ID. A second folder with an ID that is already present is
            /// rejected, the method returns false, and the first folder is kept.
            /// </summary>
            public bool Add(DragAndDropFolder a_folder)
            {
                if (!m_dicFolder.ContainsKey(a_folder.ID))
                {
                    m_dicFolder.Add(a_folder.ID, a_folder);
                    return true;
                }
                return false;
            }

            public string Key { get; private set; }

            /// <summary>
            /// Maps a folder ID to that folder's Ident. It returns "" when the ID is unknown.
            /// </summary>
            public string GetDirectoryId(int a_iID)
            {
                if (m_dicFolder.ContainsKey(a_iID))
                {
                    return m_dicFolder[a_iID].Ident;
                }
                return "";
            }

            /// <summary>
            /// Linear scan comparing each folder's Ident with the argument, case-sensitive. It
            /// returns the first match in dictionary order, or null.
            /// </summary>
            public DragAndDropFolder GetFromIdent(string a_strIdent)
            {
                foreach (var dd in m_dicFolder.Values)
                {
                    if (a_strIdent == dd.Ident)
                    {
                        return dd;
                    }
                }
                return null;
            }

            /// <summary>
            /// Collects matching items from every folder of the module, so a parameter ID used in
            /// three folders yields three entries. It returns an empty list when there is no match.
            /// </summary>
            public List<ItemParameter> FindItemParametersFromID(int a_id)
            {
                List<ItemParameter> aParaList = new List<ItemParameter>();
                foreach (DragAndDropFolder ddFolder in m_dicFolder.Values)
                {
                    foreach (ItemParameter item in ddFolder.List)
                    {
                        if (item.ID == a_id)
                        {
                            aParaList.Add(item);
                        }
                    }
                }
                return aParaList;
            }

            // Each drag and drop folders
            private Dictionary<int, DragAndDropFolder> m_dicFolder = new Dictionary<int, DragAndDropFolder>();
        }

        // [CModule ...]
        private Dictionary<string, CModule> m_dicModule = new Dictionary<string, CModule>();

        // Constructor of the manager
        public CDragDropFolderManager(string a_strConfigFile)
        {
            // Open the XML file
            if (System.IO.File.Exists(a_strConfigFile))
            {
                // When the file does not exist, no module is created and every lookup through
                // GetReferenceOfCurrentModul returns null.
                CTurboDataSet ds = new CTurboDataSet();
                // Any exception during loading stops the whole read. Modules and folders added
                // before the failure stay in the manager.
                try
                {
                    ds.readXml(a_strConfigFile);

                    // Find all drag and drop folder
                    var folderTable = ds.getTable("DragAndDropFolder");
                    // Loop to get all values for the current folder
                    foreach (CTurboDataTableRow rowFolder in folderTable.rows)
                    {
                        // The ident of the folder
                        // Like RSPSM, AUF_I, AUS_I
                        string strIdentFolder = rowFolder["ModuleKey"];
                        // Test if the module exist
                        if (!m_dicModule.ContainsKey(strIdentFolder))
                        {
                            // The module is created on the first row with a given ModuleKey. Later
                            // rows with the same key reuse it.
                            m_dicModule.Add(strIdentFolder, new CModule(strIdentFolder));
                        }

                        CModule module = m_dicModule[strIdentFolder];

                        // Create the directory
                        DragAndDropFolder folder = new DragAndDropFolder(
                            ItemParameter.ConvertToInt(rowFolder["DirectoryID"]),
                            rowFolder["Ident"],
                            rowFolder["ValidityID"],
                            rowFolder["Comment"]);

                        // Find the value for IdentParameterList
                        string strIdentParameterList = rowFolder["IdentParameterList"];
                        // A folder without IdentParameterList gets no items but is still added to
                        // its module.
                        if (!string.IsNullOrEmpty(strIdentParameterList))
                        {
                            // Counts only the rows that match, so Index gives each item's position
                            // inside its folder, starting at 0.
                            int iIdx = 0;
                            // The link numbers are compared as integers, so "07" in the folder row
                            // matches "7" in a ParameterList row. A non-numeric value throws here
                            // and ends loading.
                            int iIdentParameterList = int.Parse(strIdentParameterList);

                            // In ParameterList link with IdentParameterList
                            foreach (CTurboDataTableRow rowParaList in ds.getTable("ParameterList").rows)
                            {
                                // Get the ident parameter list
                                string strRowIdentParameterList = rowParaList["IdentParameterList"];
                                if (!string.IsNullOrEmpty(strRowIdentParameterList))
                                {
                                    // Test between drag and drop folder
                                    if (iIdentParameterList == int.Parse(strRowIdentParameterList))
                                    {
                                        // Items are visible by default, including when the Visible
                                        // column is empty.
                                        bool bVisible = true;

                                        try
                                        {
                                            if (!string.IsNullOrEmpty(rowParaList["Visible"]))
                                            {
                                                string strValeur = rowParaList["Visible"].Trim().ToUpper();
                                                // The check is on substrings, so "False", "0" and
                                                // also "10" all hide the item.
                                                if (strValeur.Contains("FALSE") || strValeur.Contains("0"))
                                                {
                                                    bVisible = false;
                                                }
                                            }
                                        }
                                        catch
                                        { }

                                        string strIdentLang = "";
                                        // If reading the language ident throws, the item is still
                                        // added with "".
                                        try
                                        {
                                            strIdentLang = rowParaList["IdentTranslateLang"];
                                        }
                                        catch
                                        {
                                            strIdentLang = "";
                                        }

                                        // Add the item
                                        folder.Add(new ItemParameter(iIdx++,
                                            ItemParameter.ConvertToInt(rowParaList["ParameterID"]),
                                            rowParaList["Group"],
                                            rowParaList["Comment"],
                                            bVisible,
                                            strIdentLang));
                                    }
                                }
                            }
                        }

                        // A folder whose DirectoryID already exists in this module is rejected by
                        // CModule.Add and dropped together with its items.
                        module.Add(folder);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Tries up to three keys in order. First it tries the exact name. Then it tries the
        /// trimmed, upper-cased name with a fixed six-character prefix removed. Finally it tries
        /// that name cut at its last underscore. For example, " abc_02 " misses the exact and
        /// "ABC_02" lookups, then finds "ABC". It returns null for a null or empty name or when
        /// nothing matches.
        /// </summary>
        public CModule GetReferenceOfCurrentModul(string a_strModulName)
        {
            if (!string.IsNullOrEmpty(a_strModulName))
            {
                if (m_dicModule.ContainsKey(a_strModulName))
                {
                    return m_dicModule[a_strModulName];
                }

                string strModuleUpper = a_strModulName.Trim().ToUpper();
                if (strModuleUpper.StartsWith("TROVIS"))
                {
                    // Substring(6) removes exactly the six characters of the prefix just tested.
                    strModuleUpper = strModuleUpper.Substring(6);
                }
                if (m_dicModule.ContainsKey(strModuleUpper))
                {
                    return m_dicModule[strModuleUpper];
                }

                // Search also the reduce name without _xx
                int iIndex = strModuleUpper.LastIndexOf('_');
                // Only the part after the last underscore is removed, so "A_B_C" is reduced to
                // "A_B", not "A".
                if (iIndex >= 0)
                {
                    strModuleUpper = strModuleUpper.Substring(0, iIndex);
                    if (m_dicModule.ContainsKey(strModuleUpper))
                    {
                        return m_dicModule[strModuleUpper];
                    }
                }
            }

            return null;
        }
    }
}
