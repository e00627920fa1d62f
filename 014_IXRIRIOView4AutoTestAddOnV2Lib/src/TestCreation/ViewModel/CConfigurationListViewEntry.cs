/*
 * Adapts one CConfigurationParameterItem, plus an optional IBaseTreeNode, to a list-view row. Most
 * properties pass straight through to the parameter item, while the tree node, when present,
 * supplies the name, the raw-to-processed conversion and the choice between combo box and text
 * box. With a null tree node the row is marked invalid: a red-tinted background, an error text,
 * the Empty template, and the raw value shown as is. Each entry creates its own
 * CMessageBoxEditViewModel and forwards that model's property changes to the parameter item;
 * Dispose removes that wiring.
 */
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;
using System.Windows.Media;
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    class CConfigurationListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry
    {
        //Necessary interface methods
        protected override string GetParameterName
        {
            get
            {
                // With a tree node, the name comes from the node's parameter; otherwise the base
                // class supplies it.
                if(isTreeNodeValid)
                {
                    return treeNode.treeItemParameter.name;
                }
                return base.GetParameterName;
            }
        }
        public bool isTreeNodeValid
        {
            get
            {
                return (treeNode != null);
            }
        }

        public Brush backGroundColor
        {
            get
            {
                // A new half-transparent brush is created on every read while the node is missing.
                if (!isTreeNodeValid)
                    return new SolidColorBrush(Color.FromArgb(128, 255, 133, 133));
                return Brushes.Transparent;
            }
        }

        public String errInfo
        {
            get
            {
                // A valid entry returns null, so a bound error text shows nothing.
                if (!isTreeNodeValid)
                    return "ungültiger TreeNode => Eintrag disabled";
                else
                    return null;
            }
        }

        /// <summary>
        /// Assigned last in the constructor; the pass-through properties below read it without a
        /// null check.
        /// </summary>
        private CConfigurationParameterItem m_configurationParameter;

        public bool checkWriteSuccess
        {
            get
            {
                return m_configurationParameter.checkWriteSuccess;
            }
            set
            {
                m_configurationParameter.checkWriteSuccess = value;
            }
        }

        public string crossReferenceParameter
        {
            get
            {
                return m_configurationParameter.crossReferenceParameterID;
            }
            set
            {
                m_configurationParameter.crossReferenceParameterID = value;
            }
        }

        public bool verifyRead
        {
            get
            {
                return m_configurationParameter.verifyRead;
            }
            set
            {
                m_configurationParameter.verifyRead = value;
            }
        }

        public int waitTimeAfterWrite
        {
            get
            {
                return m_configurationParameter.PostWriteDelay;
            }
            set
            {
                m_configurationParameter.PostWriteDelay = value;
            }
        }

        public string comment
        {
            get
            {
                return m_configurationParameter.comment;
            }
            set
            {
                m_configurationParameter.comment = value;
            }
        }

        public CMessageBoxEditViewModel MessageBoxEditViewModel { get; set; }

        public CConfigurationListViewEntry(IBaseTreeNode a_treeNode, CConfigurationParameterItem a_configurationParameter) :base(a_configurationParameter)
        {
            treeNode = a_treeNode;
            MessageBoxEditViewModel = new CMessageBoxEditViewModel(a_configurationParameter);
            MessageBoxEditViewModel.PropertyChanged += MessageBoxEditViewModel_PropertyChanged;
            
            m_configurationParameter = a_configurationParameter;
        }

        private void MessageBoxEditViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A null property name is passed on as an empty string.
            m_configurationParameter.OnPropertyChanged(e.PropertyName ?? "");
        }

        public System.Windows.FrameworkElement frameworkElement
        {
            get;
            set;
        }

        public bool hasValidEntries
        {
            get
            {
                // False for any entry without a tree node or without a CComboParameter. A combo
                // parameter with no linked table counts as valid; with one, it is valid only if
                // the first name-column string found for its id, value column, name column and
                // range is not null or empty.
                if (isTreeNodeValid && treeNode.treeItemParameter is CComboParameter)
                {
                    CComboParameter comboParameter = (CComboParameter)treeNode.treeItemParameter;

                    IBaseUserTable linkedTable = comboParameter.getLinkedTable();

                    if (linkedTable != null)
                    {
                        if (String.IsNullOrEmpty(linkedTable.getCurrentNameColumn(comboParameter.id, comboParameter.getValueColumn(), comboParameter.getNameColumn(), comboParameter.rangeString)[0]))
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }

        //Necessary values
        public IAutoTestAddOnParameter parameter
        {
            get { return baseParameter; }
        }

        public string processedValue
        {
            get
            {
                // Combo parameters return the raw value unchanged; other parameters convert it
                // through getProcessedFromRaw, and the result is cast to string.
                if (isTreeNodeValid)
                {
                    if (treeNode.treeItemParameter is CComboParameter)
                    {
                        return m_configurationParameter.rawValue;
                    }
                    return (string)treeNode.treeItemParameter.getProcessedFromRaw(m_configurationParameter.rawValue);
                }
                return m_configurationParameter.rawValue;
            }
            set
            {
                // Without a tree node the assignment is ignored and rawValue keeps its old
                // content.
                if(isTreeNodeValid)
                {
                    // This check comes first, so a row shown as a ComboBox rejects the write with
                    // ArgumentException before anything is stored.
                    if(frameworkElement is System.Windows.Controls.ComboBox)
                    {
                        throw new ArgumentException("ComboBox processed values can not be converted!");
                    }
                    if (treeNode.treeItemParameter is CComboParameter)
                    {
                        m_configurationParameter.rawValue = value;
                        return;
                    }
                    // If conversion throws NotSupportedException or NotImplementedException, the
                    // user is told and the processed text is stored as the raw value; any other
                    // exception propagates.
                    try
                    {
                        m_configurationParameter.rawValue = treeNode.treeItemParameter.getRawFromProcessed(value);
                    }
                    catch (NotSupportedException e)
                    {
                        System.Windows.MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved instedt. Exception: " + e.Message);
                        m_configurationParameter.rawValue = value;
                    }
                    catch (NotImplementedException e)
                    {
                        System.Windows.MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved instedt. Exception: " + e.Message);
                        m_configurationParameter.rawValue = value;
                    }
                }
            }
        }

        public string processedComboValue
        {
            get
            {
                if (isTreeNodeValid)
                {
                    // Unlike processedValue, this converts through getProcessedFromRaw even for
                    // combo parameters.
                    return (string)treeNode.treeItemParameter.getProcessedFromRaw(m_configurationParameter.rawValue);
                }
                return m_configurationParameter.rawValue;
            }
        }

        public string rawValue
        {
            get
            {
                return m_configurationParameter.rawValue;
            }
            set
            {
                m_configurationParameter.rawValue = value;
            }
        }

        public IBaseTreeNode treeNode
        {
            get;
            private set;
        }

        public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
        {
            // Example: a combo parameter whose linked-table lookup yields an empty name fails
            // hasValidEntries and falls back to TextBox; a missing tree node always gives Empty.
            if (isTreeNodeValid)
            {
                if(treeNode.treeItemParameter is CComboParameter && hasValidEntries)
                {
                    return EAutoTestAddOnEntryCellTemplateType.ComboBox;
                }
                else return EAutoTestAddOnEntryCellTemplateType.TextBox;
            }
            else return EAutoTestAddOnEntryCellTemplateType.Empty;
        }

        public override void Dispose()
        {
            // Setting the view model to null after unhooking makes a second Dispose skip this
            // block; base.Dispose runs last, after the fields here are released.
            if (MessageBoxEditViewModel != null)
            {
                MessageBoxEditViewModel.CleanUp(m_configurationParameter);
                MessageBoxEditViewModel.PropertyChanged -= MessageBoxEditViewModel_PropertyChanged;
                MessageBoxEditViewModel = null;
            }

            frameworkElement = null;

            base.Dispose();
        }
    }
}
