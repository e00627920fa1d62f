/*
 * Lets the user choose a month and a day in it, shows a name, and can offer an "empty" checkbox.
 * The caller sets m_month (zero-based, -1 for none), m_day and m_strName, and calls EmptyWaehlbar
 * before loading to show the checkbox; after OK, these fields and m_empty hold the result. Each
 * month change replaces the day box's validation rule with a range from 1 to that month's length
 * in the current year. OK closes the dialog only when no control in the logical tree reports a
 * validation error.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaktionslogik für CSetDayDlg.xaml
    /// </summary>
    public partial class CSetDayDlg : Window
    {
        /// <summary>
        /// Index into the month combo box, so 0 is January; -1 leaves the combo without a
        /// selection.
        /// </summary>
        public int m_month;
        public int m_day;
        public string m_strName;
        public bool m_empty = false;
        /// <summary>
        /// Set only by EmptyWaehlbar and read once in Window_Loaded.
        /// </summary>
        private bool m_withEmpty = false;

        public int M_Day
        {
            get { return m_day; }
            set { m_day = value; }
        }

        public int M_Month
        {
            get { return m_month; }
            set { m_month = value; }
        }

        public CSetDayDlg()
        {
            // The designer has no running main window, so the icon and owner are taken only at
            // runtime.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Icon = Application.Current.MainWindow.Icon;
                Owner = Application.Current.MainWindow;
            }
            m_month = -1;
            m_day = 0;
            m_strName = string.Empty;
            InitializeComponent();
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strText = string.Empty;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SETDAY_TITLE", ref strText))
            {
                Title = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SETDAY_TXT_1", ref strText))
            {
                label_name.Content = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SETDAY_TXT_2", ref strText))
            {
                label_value.Content = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strText))
            {
                label_empty.Content = string.Format("{0}:", strText);
            }
            cCancelButton1.translate();
            cOKButton1.translate();
            int i = 0;
            if (cEnumComboBox_month != null)
            {
                cEnumComboBox_month.Items.Clear();
                while (i < 12)
                {
                    // The pre-increment yields the tags STR_MONTH_01 to STR_MONTH_12. A month
                    // whose tag has no translation is not added, which shifts the indexes of the
                    // months after it.
                    string strTag = (string.Format("STR_MONTH_{0:d2}", (++i)));
                    if (Globals.g_DBase.XMLGetTranslatedString(strTag, ref strText))
                    {
                        cEnumComboBox_month.Items.Add(strText);
                    }
                }
                cEnumComboBox_month.SelectedIndex = m_month;
            }
            textBox_day.Text = m_day.ToString();
            textBox_name.Text = m_strName;
            if (!m_withEmpty)
            {
                // Hidden, unlike Collapsed, keeps the space of the checkbox row in the layout.
                label_empty.Visibility = Visibility.Hidden;
                cbEmpty.Visibility = Visibility.Hidden;
            }

        }
        private int GetMaxDay(int month)
        {
            // Uses the current year, so February gives 28 or 29 depending on when the dialog runs.
            return DateTime.DaysInMonth(DateTime.Now.Year, month);
        }
        /// <summary>
        /// Walks the logical tree depth-first and stops at the first control with a validation
        /// error. That control gets keyboard focus so the user sees which entry to correct.
        /// </summary>
        private bool IsValid(DependencyObject node)
        {
            // Check if dependency object was passed
            if (node != null)
            {
                // Check if dependency object is valid.
                // NOTE: Validation.GetHasError works for controls that have validation rules attached 
                if (Validation.GetHasError(node))
                {
                    // If it has error focus it
                    if (node is System.Windows.IInputElement)
                        Keyboard.Focus((System.Windows.IInputElement)node);
                    return false;
                }
            }

            // If this dependency object is valid, check all child dependency objects
            foreach (object subnode in LogicalTreeHelper.GetChildren(node))
            {
                if (subnode is DependencyObject)
                {
                    // If a child dependency object is invalid, return false immediately, 
                    // otherwise keep checking
                    if (IsValid((DependencyObject)subnode) == false) return false;
                }
            }
            // All dependency objects are valid
            return true;
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            // Both the Click and the Clicking handler run this check; in Clicking, Cancel plus a
            // null DialogResult keeps the dialog open.
            if (!IsValid(this))
                return;
            DialogResult = true;
        }
        private void  cOKButton1_Clicking(object sender, CancelEventArgs e)
        {
            if (!IsValid(this))
            {
                e.Cancel = true;
                DialogResult = null;
            }
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            // Sets false only when no result has been assigned yet, so an earlier result is kept.
            if (!DialogResult.HasValue)
                DialogResult = false;
        }

        private void textBox_day_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pushing the value on every keystroke lets the day range rule flag bad text at once
            // instead of when focus leaves.
            textBox_day.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void cEnumComboBox_month_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_month = cEnumComboBox_month.SelectedIndex;
            M_Month = m_month;
            //  remove rule
            BindingOperations.GetBinding(textBox_day, TextBox.TextProperty).ValidationRules.Clear();

            //  set new range
            MinMaxValidationRule rule = new MinMaxValidationRule();
            rule.MinValue = 1;
            // Example: index 1 gives GetMaxDay(2), which is 28 or 29, and index 3 gives 30.
            rule.MaxValue = GetMaxDay(m_month + 1);
            BindingOperations.GetBinding(textBox_day, TextBox.TextProperty).ValidationRules.Add(rule);
            // Checks the day already entered against the new range, so 31 turns into an error
            // after switching to April.
            textBox_day.GetBindingExpression(TextBox.TextProperty).UpdateSource();

        }
        private void textBox_day_GotFocus(object sender, RoutedEventArgs e)
        {
            // With no month selected, no range can be computed, so the existing rules are left as
            // they are.
            if (m_month < 0)
                return;
            //  remove rule
            BindingOperations.GetBinding(textBox_day, TextBox.TextProperty).ValidationRules.Clear();
            //  set new range
            MinMaxValidationRule rule = new MinMaxValidationRule();
            rule.MinValue = 1;
            rule.MaxValue = GetMaxDay(m_month + 1);
            BindingOperations.GetBinding(textBox_day, TextBox.TextProperty).ValidationRules.Add(rule);
        }
        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (cbEmpty.IsChecked.Value)
            {
                // Checking the box disables both inputs without clearing them, so m_day and
                // m_month keep their last values.
                m_empty = true;
                textBox_day.IsEnabled = false;
                cEnumComboBox_month.IsEnabled = false;

            }
            else
            {
                m_empty = false;
                textBox_day.IsEnabled = true;
                cEnumComboBox_month.IsEnabled = true;
            }
        }

        /// <summary>
        /// Must be called before the window loads, because Window_Loaded decides the checkbox
        /// visibility only once.
        /// </summary>
        public void EmptyWaehlbar()
        {
            m_withEmpty = true;
        }     
    }
}
