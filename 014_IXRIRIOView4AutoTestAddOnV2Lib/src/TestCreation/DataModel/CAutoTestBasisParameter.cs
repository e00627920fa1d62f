/*
 * Holds the fields that every test-instruction parameter shares: ids, name, comment, display check
 * settings and ignored errors. Raises PropertyChanged when editable values change. An instance is
 * built either blank from ids and a name, or from a stored CInstructionParaBase. In the second
 * case the semicolon-joined display data is split, and the ignore-error save names are matched
 * against the candidates that the virtual GetIgnoreErrors offers. Writing a data-set row, creating
 * that table and converting back to an instruction parameter all throw NotSupportedException here;
 * derived items supply them and hide the static TABLE_NAME and CreateDataSetTable with their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using Xceed.Wpf.Toolkit;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel
{
    public class CAutoTestBasisParameter : IAutoTestAddOnParameter, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Item ids at or below this value count as emulator IO; see IsEmulatorIoParameter.
        /// </summary>
        public static readonly int EMULATOR_IDS_RANGE = 39_321;

        /// <summary>
        /// Candidate ignore errors that stored save names are resolved against. Derived classes
        /// override it to narrow the set, and the base constructor calls the override.
        /// </summary>
        public virtual IEnumerable<CIgnoreError> GetIgnoreErrors
        {
            get
            {
                return CIgnoreErrors.AllIgnoreErrors;
            }
        }

        public IEnumerable<CIgnoreError> GetIgnoreDisplayErrors
        {
            get
            {
                return CIgnoreErrors.AllIgnoreDisplayErrors;
            }
        }

        /// <summary>
        /// Looks up the tree node by treeId in the current tree table and returns its unit. Gives
        /// an empty string when no database is loaded, when no node has that id, or when the unit
        /// is null.
        /// </summary>
        public string unitStr
        {
            get
            {
                return CSingletonData.Instance.Database?.currentTreeTable.nodeDictionary.GetValueOrDefault<int, IBaseTreeNode>(this.treeId)?.treeItemParameter.unit ?? "";
            }
        }

        /// <summary>
        /// Order-sensitive comparison used by the list setters. The lists are equal when both are
        /// null, or when both have the same count and equal strings at each index. One null and one
        /// non-null list are unequal, and so are ["a","b"] and ["b","a"].
        /// </summary>
        protected static bool IsStringArrayEqual(IList<string> ay1, IList<string> ay2)
        {
            if (ay1 != null && ay2 != null)
            {
                if (ay1.Count == ay2.Count)
                {
                    if (ay1.Count > 0)
                    {
                        for (int nIndex = 0; nIndex < ay1.Count; ++nIndex)
                        {
                            if (ay1[nIndex] != ay2[nIndex]) return false;
                        }
                    }
                    return true;
                }
            }
            else if (ay1 == null && ay2 == null)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Blank parameter: comment, display settings and ignore lists keep their field defaults,
        /// and translatedParameterName starts empty rather than copying the name.
        /// </summary>
        public CAutoTestBasisParameter(CTestInstruction a_TestInstruction, int a_nID, int a_nItemID, int a_nTreeId, string a_strName)
        {
            this.TestInstruction = a_TestInstruction;
            this.id = a_nID;
            this.itemId = a_nItemID;
            this.name = a_strName;
            this.treeId = a_nTreeId;
            this.translatedParameterName = "";
        }

        public CAutoTestBasisParameter(CTestInstruction a_TestInstruction, CInstructionParaBase a_ParamBase)
        {
            this.TestInstruction = a_TestInstruction;
            this.id = a_ParamBase.ID;
            this.name = a_ParamBase.Name;
            this.comment = a_ParamBase.Comment;
            this.translatedParameterName = this.name;
            this.itemId = a_ParamBase.ItemID;
            // A missing TreeID becomes -1.
            this.treeId = a_ParamBase.TreeID.GetValueOrDefault(-1);
            this.isDisplayCheckEnabled = a_ParamBase.CheckDisplay;
            this.displayArea = a_ParamBase.DisplayArea;
            // Split keeps empty pieces, so an empty DisplayData string gives a list holding one
            // empty string, and "a;;b" gives three entries.
            this.displayData = new List<string>(a_ParamBase.DisplayData.Split(";"));
            // Save names with no match among GetIgnoreErrors are dropped. Because GetIgnoreErrors
            // is virtual, a derived item only accepts the errors its own override lists.
            foreach (string ignoreErrorSaveName in a_ParamBase.IgnoreErrors)
            {
                CIgnoreError? ignoreError = this.GetIgnoreErrors.FirstOrDefault(e => e.SaveName == ignoreErrorSaveName);
                if (ignoreError != null)
                {
                    this.IgnoreErrors.Add(ignoreError);
                }
            }
        }

        protected List<CIgnoreError> m_ignoreErrors = new List<CIgnoreError>();


        public List<CIgnoreError> IgnoreErrors
        {
            get
            {
                return this.m_ignoreErrors;
            }
            // Always raises the change event, even when the same list is assigned. Adding or
            // removing items in place raises nothing.
            set
            {
                this.m_ignoreErrors = value;
                this.OnPropertyChanged("IgnoreErrors");
            }
        }

        public string name { get; set; }
        protected string m_comment = "";

        public string comment
        {
            get
            {
                return this.m_comment;
            }
            set
            {
                this.m_comment = value;
                this.OnPropertyChanged("comment");
            }
        }

        public int id { get; set; }

        protected List<string> m_displayArea = new List<string>();

        public List<string> displayArea
        {
            get
            {
                return this.m_displayArea;
            }
            // Raises only when the content differs, so assigning an equal new list keeps the old
            // instance. In-place edits raise nothing.
            set
            {
                if (!IsStringArrayEqual(this.m_displayArea, value))
                {
                    this.m_displayArea = value;
                    this.OnPropertyChanged("displayArea");
                }
            }
        }

        protected List<string> m_displayData = new List<string>();

        public List<string> displayData
        {
            get
            {
                return this.m_displayData;
            }
            // Like displayArea: the list is replaced and announced only when IsStringArrayEqual
            // reports a difference.
            set
            {
                if (!IsStringArrayEqual(this.m_displayData, value))
                {
                    this.m_displayData = value;
                    this.OnPropertyChanged("displayData");
                }
            }
        }

        protected bool m_isDisplayCheckEnabled;

        public bool isDisplayCheckEnabled
        {
            get
            {
                return this.m_isDisplayCheckEnabled;
            }
            set
            {
                if (value != this.m_isDisplayCheckEnabled)
                {
                    this.m_isDisplayCheckEnabled = value;
                    this.OnPropertyChanged("isDisplayCheckEnabled");
                }
            }
        }


        public int itemId { get; private set; }

        /// <summary>
        /// TreeID
        /// </summary>
        public int treeId { get; private set; }

        public string translatedParameterName { get; set; }

        public CTestInstruction TestInstruction { get; private set; }
        protected List<CIgnoreError> m_ignoreDisplayErrors = new List<CIgnoreError>();


        /// <summary>
        /// liste der aktivierten/verfügbaren IgnoreDisplayErrors
        /// </summary>
        public List<CIgnoreError> IgnoreDisplayErrors
        {
            get
            {
                return this.m_ignoreDisplayErrors;
            }
            // Replacing this list raises no PropertyChanged, unlike IgnoreErrors.
            set
            {
                this.m_ignoreDisplayErrors = value;
            }
        }

        /// <summary>
        /// Type tag overridden by each derived item, for example "start" or "configuration".
        /// </summary>
        public virtual string ParameterType
        {
            get
            {
                return "base";
            }
        }

        public string SpecialParameterName
        {
            get
            {
                return this.TestInstruction.HandleSpecialParameterName(itemId);
            }
        }

        /// <summary>
        /// Called by the setters with the property's name; does nothing when no handler is
        /// attached.
        /// </summary>
        public void OnPropertyChanged(string strPropertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Hidden by a new static TABLE_NAME in each derived item; reading it through this class
        /// gives an empty string.
        /// </summary>
        public static string TABLE_NAME = "";

        /// <summary>
        /// Derived items override this to append one row and return its index.
        /// </summary>
        public virtual int WriteToDataSetTable(CTurboDataTable table, CTurboDataSet ds)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds a row holding one empty string per column, so a table with three columns gets ["",
        /// "", ""].
        /// </summary>
        public static void WriteBlankLineToDataSetTable(CTurboDataTable table)
        {
            table.addRow(Enumerable.Range(0, table.columnCount).Select(i => "").ToArray());
        }

        /// <summary>
        /// Static, so it can't be overridden. Derived classes hide it with new, and calling it
        /// through this class throws.
        /// </summary>
        public static CTurboDataTable CreateDataSetTable()
        {
            throw new NotSupportedException();
        }

        public virtual CInstructionParaBase CreateInstructionParameter()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True for itemId values up to and including EMULATOR_IDS_RANGE: 39321 gives true and
        /// 39322 gives false. The derived writers then leave the TreeID cell empty.
        /// </summary>
        public bool IsEmulatorIoParameter
        {
            get
            {
                return this.itemId <= EMULATOR_IDS_RANGE;
            }
        }

        /// <summary>
        /// Example: a start item with id 3, name Speed, itemId 100 and treeId -1 prints
        /// "CStartParameterItem #3: Speed (100|-1)".
        /// </summary>
        public override string ToString()
        {
            return $"{this.GetType().Name} #{this.id}: {this.name} ({this.itemId}|{this.treeId})";
        }

        /// <summary>
        /// Empties both ignore lists in place, so any other holder of those list objects sees them
        /// emptied too. Also drops all PropertyChanged subscribers.
        /// </summary>
        public virtual void Dispose()
        {
            this.IgnoreErrors.Clear();
            this.IgnoreDisplayErrors.Clear();
            this.PropertyChanged = null;
        }
    }
}
