/*
 * Edits the property list of the layout table entry bound through layoutTableEntry. Whenever the
 * entry changes or a property is added through the combo box or deleted, updateAvailableProperties
 * rebuilds availableProperties in place so that it holds only the supported types not yet present,
 * and no type can be added twice. The other handlers write property values directly: a toggle
 * button switches a value between "{}" and empty, and the decoration checkboxes join their tags
 * into one string.
 */
namespace IXRIRIO.TWizard.Editor
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    using IXRIRIO.BaseLayoutEngine.DataModel;
    using IXRIRIO.CommonWPFControls;

    public partial class CPropertyEditUserControl : UserControl
    {
        #region dependency properties

        /// <summary>
        /// Each change runs layoutTableEntryPropertyChangedCallback, which keeps
        /// availableProperties in step with the new entry.
        /// </summary>
        public static readonly DependencyProperty layoutTableEntryProperty = DependencyProperty.Register("layoutTableEntry", typeof(CLayoutTableEntry), typeof(CPropertyEditUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, CPropertyEditUserControl.layoutTableEntryPropertyChangedCallback));

        /// <summary>
        /// Holds the collection created in the constructor; other code clears and refills it in
        /// place rather than replacing it.
        /// </summary>
        public static readonly DependencyProperty availablePropertiesProperty = DependencyProperty.Register("availableProperties", typeof(IList<CPropertyType>), typeof(CPropertyEditUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region public

        private static void layoutTableEntryPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // With no entry there is nothing to offer, so the list is emptied;
            // updateAvailableProperties would otherwise dereference the null entry.
            if (e.NewValue == null)
            {
                ((CPropertyEditUserControl)d).availableProperties.Clear();
                return;
            }
            ((CPropertyEditUserControl)d).updateAvailableProperties();
        }

        public IList<string> namedColors
        {
            get
            {
                IList<string> t_list = new List<string>();
                // Rebuilds a new list from reflection on every get, giving names such as "Red", in
                // whatever order reflection returns them.
                PropertyInfo[] t_properties = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static);
                foreach (PropertyInfo t_prop in t_properties)
                {
                    // Only look at Color values
                    if (t_prop.PropertyType != typeof(Color))
                    {
                        continue;
                    }
                    Color t_color = (Color)t_prop.GetValue(null, null);

                    t_list.Add(t_prop.Name);
                }

                return t_list;
            }
        }

        public CLayoutTableEntry layoutTableEntry
        {
            get { return (CLayoutTableEntry)this.GetValue(CPropertyEditUserControl.layoutTableEntryProperty); }
            set { this.SetValue(CPropertyEditUserControl.layoutTableEntryProperty, value); }
        }

        public IList<CPropertyType> availableProperties
        {
            get { return (IList<CPropertyType>)this.GetValue(CPropertyEditUserControl.availablePropertiesProperty); }
            set { this.SetValue(CPropertyEditUserControl.availablePropertiesProperty, value); }
        }
        #endregion

        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPropertyEditUserControl"/> class.
        /// </summary>
        public CPropertyEditUserControl()
        {
            this.InitializeComponent();
            // The registered default is null, so each instance needs its own collection here
            // before any Clear or Add can run on it.
            this.availableProperties = new ObservableCollection<CPropertyType>();
        }
        #endregion

        #region private

        /// <summary> Deletes the button click. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the CProperty row it sits in; removing it makes that
            // type addable again, hence the rebuild below.
            CProperty t_prop = ((Button)sender).DataContext as CProperty;
            this.layoutTableEntry.properties.Remove(t_prop);

            this.updateAvailableProperties();
        }

        private void updateAvailableProperties()
        {
            // Requires a non-null layoutTableEntry. Example: supported types {A, B, highlight}
            // with an existing property of type A leave availableProperties = {B}.
            this.availableProperties.Clear();
            foreach (CPropertyType t_propertyType in this.layoutTableEntry.layoutEntryType.supportedPropertyTypes)
            {
                // do not allow highlight layers in layout table
                if (t_propertyType == CPropertyType.highlight)
                {
                    continue;
                }

                // Linear scan of the current properties; the first property of this type is enough
                // to exclude it.
                bool t_alreadyIn = false;
                foreach (CProperty t_prop in this.layoutTableEntry.properties)
                {
                    if (t_prop.propertyType == t_propertyType)
                    {
                        t_alreadyIn = true;
                        break;
                    }
                }
                if (!t_alreadyIn)
                {
                    this.availableProperties.Add(t_propertyType);
                }
            }
        }

        /// <summary> Adds a combobox selection changed. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void m_ctrlAddCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a type adds a new property of that type at once; the rebuild afterwards
            // drops that type from the offered list.
            if (this.m_ctrlAddCombobox.SelectedItem != null)
            {
                CProperty t_property = this.layoutTableEntry.generateNewProperty((CPropertyType)this.m_ctrlAddCombobox.SelectedItem);
                this.layoutTableEntry.properties.Add(t_property);

                this.updateAvailableProperties();
            }
        }

        private void m_ctrlFunctionToogleButton_Click(object sender, RoutedEventArgs e)
        {
            CProperty t_property = ((ToggleButton)sender).DataContext as CProperty;

            if (((ToggleButton)sender).IsChecked == true)
            {
                // Checked sets the value to the literal "{}" and unchecked sets it to an empty
                // string; either way the default view of properties is refreshed so that its rows
                // are evaluated again.
                t_property.Value = "{}";
                CollectionViewSource.GetDefaultView(this.layoutTableEntry.properties).Refresh();
            }
            else
            {
                t_property.Value = "";
                CollectionViewSource.GetDefaultView(this.layoutTableEntry.properties).Refresh();
            }
        }

        private void TextDecorationsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CProperty t_property = ((CheckBox)sender).DataContext as CProperty;

            string t_value = "";
            // Walks every child of the nearest StackPanel ancestor; each child must be a CheckBox,
            // because the foreach casts every child to CheckBox.
            foreach (CheckBox t_checkBox in ((StackPanel)((CheckBox)sender).getLogicalParentByType(typeof(StackPanel))).Children)
            {
                // Only tagged checkboxes count, and each checked one appends its Tag: checked tags
                // X and Y give "X,Y", and none checked gives an empty string.
                if (t_checkBox.Tag != null)
                {
                    if (t_checkBox.IsChecked == true)
                    {
                        if (t_value.Length > 0) { t_value += ","; }
                        t_value += t_checkBox.Tag.ToString();
                    }
                }
            }

            // The whole value is rebuilt from all the checkboxes on every click instead of being
            // toggled one box at a time.
            t_property.Value = t_value;
        }
        #endregion
    }
}
