/*
 * Builds a new ComboBoxItem style for each item, colouring its text red when the item is marked in
 * use and black otherwise. It expects the container to belong to a CEnumComboBox whose parent's
 * parent is a CComboEditDlg. It looks up the item's ToString() in that dialog's m_InUseMap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    ///  Handles the highlighting of container elements
    /// </summary>
    public class ComboBoxItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(
            object item,
            DependencyObject container
            )
        {
            
            Style style = new Style(typeof(ComboBoxItem));
            Setter s = new Setter();
            s.Property = TextBox.ForegroundProperty;

            IXRIRIO.CommonWPFControls.CEnumComboBox box = 
                ItemsControl.ItemsControlFromItemContainer(container) as
                    IXRIRIO.CommonWPFControls.CEnumComboBox;

            int index = box.ItemContainerGenerator.IndexFromContainer(container);
            CComboEditDlg dlg = (CComboEditDlg)((box.Parent as FrameworkElement).Parent);


            string value = string.Empty;
            dlg.m_dataMap.TryGetValue(item.ToString(), out value);

            bool bValue = false;
            // A missing key leaves bValue false, so unknown items are drawn black.
            dlg.m_InUseMap.TryGetValue(item.ToString(), out bValue);

            if (bValue)//InUse
                s.Value = Brushes.Red;
            else
                s.Value = Brushes.Black;

            style.Setters.Add(s);
            return style;
        }
    }
}
