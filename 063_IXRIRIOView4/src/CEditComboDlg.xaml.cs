/*
 * Lets the user change a combo parameter by choosing one of the named rows of its linked table. On
 * load it shows the name and unit, then builds one item per non-empty name, each keeping its table
 * row index and an optional icon. It preselects the item whose table value equals the parameter's
 * current doubleValue, and OK writes the chosen row's value back. CComboboxItem is the object each
 * combo entry is built from.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CEditComboDlg.xaml
    /// </summary>
    public partial class CEditComboDlg : Window
    {
        private CComboParameter m_parameter;

        /// <summary>
        /// constructor
        /// </summary>
        public CEditComboDlg(CComboParameter a_parameter)
        {
            InitializeComponent();

            CGUIResourceManager.resourceManager.translateControl(this);

            m_parameter = a_parameter;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // init Name & Unit
            m_ctrlNameTextBox.Text = m_parameter.name;
            // When the parameter has no unit, the unit block is collapsed so that it takes no
            // space.
            m_ctrlUnitTextBlock.Text = m_parameter.unit;
            // Initialize GUI-comboBox...
            if (string.IsNullOrEmpty(m_ctrlUnitTextBlock.Text))
            {
                m_ctrlUnitTextBlock.Visibility = Visibility.Collapsed;
            }
            initializeComboBox();

            //give the focus to the comboBox
            m_ctrlValueComboBox.Focus();
        }

        private void initializeComboBox()
        {
            IBaseUserTable l_table = m_parameter.getLinkedTable();
            int l_tableIndex = m_parameter.id;
            string l_strNameColumn = m_parameter.getNameColumn();
            string l_strValueColumn = m_parameter.getValueColumn();
            // Returns one display name per table row, limited by rangeString; rows with an empty
            // name are skipped below.
            string[] l_actualNameColumn = l_table.getCurrentNameColumn(l_tableIndex, l_strValueColumn, l_strNameColumn, m_parameter.rangeString);
            int[] l_iconIndices = l_table.getAllIcons(l_tableIndex);

            int l_indexOfAlreadySelectedItem = -1;
            bool l_existsItemImage = false;
            for (int l_index = 0; l_index < l_actualNameColumn.Length; l_index++)
            {
                if (string.IsNullOrEmpty(l_actualNameColumn[l_index]))
                {
                    // Skipped rows get no item, so combo positions and table rows can differ;
                    // item.index keeps the table row.
                    continue;
                }
                CComboboxItem l_item = new CComboboxItem();
                l_item.name = l_actualNameColumn[l_index];
                l_item.index = l_index;

                // A negative icon index means the row has no icon.
                if (l_iconIndices != null && l_iconIndices[l_index] >= 0)
                {
                    // Just used for loading the icon!!!
                    string l_strFileName = CProgramm.database.currentMainTable.getIconFilename(l_iconIndices[l_index]);
                    l_item.image = CTV4IconManager.getImage(l_strFileName, true);
                    l_existsItemImage = true;
                }

                m_ctrlValueComboBox.Items.Add(l_item);

                // Wir wollen wissen, was der Wert des Parameters für den aktuellen Index in der Tabelle der Parameterwerte ist (CValue)!
                // Wenn nun der Parameterwert mit dem CValue übereinstimmt, dann müssen wir den Index in der ComboBox ablegen...
                if (m_parameter.getLinkedTable().getValueForIndex(m_parameter.id, l_strValueColumn, l_index) == m_parameter.doubleValue)
                {
                    // Records the position in the combo box rather than the table row, because
                    // SelectedIndex below needs the position.
                    l_indexOfAlreadySelectedItem = m_ctrlValueComboBox.Items.Count - 1;
                }
            }

            // allow editing of combobox
            if (!l_existsItemImage && (l_actualNameColumn.Length > 10))
            {
                m_ctrlValueComboBox.IsEditable = true;
                m_ctrlValueComboBox.IsReadOnly = false;
                m_ctrlValueComboBox.IsTextSearchEnabled = true;
            }

            // Wir wollen den ComboBoxindex setzen, was wiederum über Databinding aktualisiert wird (s. oben)...
            m_ctrlValueComboBox.SelectedIndex = l_indexOfAlreadySelectedItem;

            // If no row matched the current value, SelectedIndex stays -1 and OK stays disabled
            // until a selection is made.
            m_ctrlOKButton.IsEnabled = m_ctrlValueComboBox.SelectedIndex >= 0;
        }


        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            CComboboxItem l_item = m_ctrlValueComboBox.SelectedItem as CComboboxItem;
            // Maps the chosen item's table row back to its stored value, not its combo position.
            m_parameter.doubleValue = m_parameter.getLinkedTable().getValueForIndex(m_parameter.id, m_parameter.getValueColumn(), l_item.index);
        }

        private void m_ctrlValueComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_ctrlOKButton.IsEnabled = m_ctrlValueComboBox.SelectedIndex >= 0;
        }

    }

    /// <summary>
    /// Extended class for the flexible combobox
    /// </summary>
    public class CComboboxItem
    {
        public string name
        {
            get;
            set;
        }
        public int index
        {
            get;
            set;
        }
        public System.Windows.Media.ImageSource image
        {
            get;
            set;
        }
        public bool hasImage
        {
            get
            {
                // Lets the item template tell whether there is an icon to show.
                return (image != null);
            }
        }

        public override string ToString()
        {
            // Returns name wherever the item is shown as plain text.
            return name;
        }
    }
}
