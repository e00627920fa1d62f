/*
 * Lets the user pick a value for a named log parameter from a combo box of the descriptions in
 * m_dataMap (description to value), or type a number instead. The caller fills m_dataMap,
 * m_strText and m_strChoice before showing the dialog, and on load the current m_strChoice is
 * mapped back to its description. Selecting an item turns its description into the mapped value,
 * while numeric text at OK overrides that value. The dialog registers itself in
 * Globals.logParamDlg so LogEntryValidationRule can check typed text against the same map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaktionslogik für CLogParamDlg.xaml
    /// </summary>
    public partial class CLogParamDlg : Window
    {
        public string m_strInput
        {
            get
            {
                return _strInput;
            }
            set
            {
                _strInput = value;
            }
        }
        public string _strInput = "";
        public string _strChoice;
        /// <summary>
        /// Holds the mapped value, not the description shown in the combo; it is both the dialog's
        /// input and its result.
        /// </summary>
        public string m_strChoice
        {
            get
            {
                return _strChoice;
            }
            set
            {
                _strChoice = value;
            }
        }
        public string m_strText;
        public Dictionary<string, string> m_dataMap;
        /// <summary>
        /// When false, a number typed between 40000 and 50000 (exclusive) is reduced by 40000 at
        /// OK.
        /// </summary>
        public bool m_bCoil;
        public CLogParamDlg()
        {
            DataContext = this;
            m_dataMap = new Dictionary<string, string>();
            Icon = Application.Current.MainWindow.Icon;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void cEnumComboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cEnumComboBox1.SelectedItem != null)
            {
                string strRet = "";
                // Items are the map's keys, so the selected string finds its value; a key not in
                // the map leaves m_strChoice unchanged.
                if (m_dataMap.TryGetValue(cEnumComboBox1.SelectedValue.ToString(), out strRet))
                {
                    m_strChoice = strRet;
                }
            }
        }

        private void cOKButton1_Clicking(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CultureInfo culture = new CultureInfo("de");
            var be = BindingOperations.GetBinding(cEnumComboBox1, ComboBox.TextProperty);
            // With Cancel set and DialogResult null, the dialog stays open while the combo shows a
            // validation error.
            e.Cancel = Validation.GetHasError(cEnumComboBox1);
            if (e.Cancel)
            {
                DialogResult = null;
                return;
            }
            int iVal;
            // Text that parses as an integer replaces the value set by SelectionChanged;
            // non-numeric text keeps that value.
            if (Int32.TryParse(cEnumComboBox1.Text, out iVal))
            {
                // Example: with m_bCoil false, 40017 becomes 17, while 40000 and 50000 stay as
                // typed.
                if (!m_bCoil && iVal > 40000 && iVal < 50000)
                {
                    iVal = iVal - 40000;
                }
                m_strChoice = iVal.ToString();
            }
            DialogResult = true;
            return;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Icon = Application.Current.MainWindow.Icon;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            // The validation rule reaches m_dataMap only through this global, so it must be set
            // before the combo validates.
            Globals.logParamDlg = this;

            this.cEnumComboBox1.DataContext = this.DataContext = this;
            string strText = string.Empty;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TITLE", ref strText))
            {
                Title = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TXT_1", ref strText))
            {
                label_name.Content = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TXT_2", ref strText))
            {
                label_value.Content = strText;
            }
            cCancelButton1.translate();
            cOKButton1.translate();
            this.textBox_name.Text = m_strText;

            //  Liste vorbelegen
            int iChoice = -1;
            bool bStandardItem = false;
            string[] descriptions = m_dataMap.Keys.ToArray();
            // The descriptions are listed in sorted order, independent of the dictionary's order.
            Array.Sort(descriptions);
            foreach (string str in descriptions)
            {
                cEnumComboBox1.Items.Add(str);
            }
            foreach (var pair in m_dataMap)
            {
                // If several entries carry the value m_strChoice, the last one enumerated decides
                // the selection and m_strInput.
                if (0 == string.Compare(pair.Value, m_strChoice))
                {
                    iChoice = cEnumComboBox1.Items.IndexOf(pair.Key);
                    m_strInput = pair.Key;
                    bStandardItem = true;
                }
            }

                            // Kundenwert
                if (bStandardItem == false)
                {
                    // A value with no description becomes its own key and is appended after the
                    // sorted items, so it can still be selected and passes validation.
                    m_dataMap.Add(m_strChoice, m_strChoice);
                    iChoice = cEnumComboBox1.Items.Add(m_strChoice);
                    m_strInput = m_strChoice;

                }
            cEnumComboBox1.SelectedIndex = iChoice;
        }
    }

    /*
     * validation of entered values in the combobox
     */
    public class LogEntryValidationRule : ValidationRule
    {
        /// <summary>
        /// Accepts any description in the registered dialog's map or any text that parses as an
        /// unsigned 16-bit number (0 to 65535). Anything else fails with the translated
        /// out-of-range message, filled with 1 and 65535. If no CLogParamDlg is registered, every
        /// input passes.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!(Globals.logParamDlg is CLogParamDlg))
                return new ValidationResult(true, null);
            CLogParamDlg dlg = Globals.logParamDlg as CLogParamDlg;
            string strInput = value.ToString();
            string strRet = "";
            if (dlg.m_dataMap.TryGetValue(strInput, out strRet))
                return new ValidationResult(true, null);
            //  valid integer value
            ushort iVal;
            if (UInt16.TryParse(strInput, out iVal))
            {
                return new ValidationResult(true, null);
            }
            //  Fehlertext
            string strMsg = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref strMsg);
            string strText = string.Format(strMsg, 1, 65535);
            return new ValidationResult(false, strText);
        }
    }
}
