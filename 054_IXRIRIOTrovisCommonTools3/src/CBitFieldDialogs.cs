/*
 * Lets the user edit an integer as a set of named bit flags. The dialog shows one checkbox per
 * CBitFieldEntry, set from the initial value. It rebuilds the value on every check change and
 * enables OK only when the result equals one of the allowed combinations. The caller reads the
 * result through getValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace IXRIRIO.TrovisCommonTools3
{
    public partial class CBitFieldDialog : Window
    {
        private int m_nValue;
        private CBitFieldEntry[] m_Entries;
        /// <summary>
        /// Values the OK button accepts; an empty array leaves OK disabled for every selection.
        /// </summary>
        private int[] m_nAllowedCombinations;

        private CheckBox[] m_ctrlCheckBoxes;

        public CBitFieldDialog(CBitFieldEntry [] a_Entries, int [] a_nAllowedCombinations, int a_nInitValue, String a_strName)
        {
            // Required to initialize variables
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
            Title = CStaticLanguage.rm                    .getString("CBitFieldDialog");
            m_ctrlNameTextBox.Text = a_strName;
            Owner = Application.Current.MainWindow;
            Icon = Application.Current.MainWindow.Icon;

            m_nAllowedCombinations = a_nAllowedCombinations;
            m_Entries = a_Entries;
            m_ctrlCheckBoxes = new CheckBox[m_Entries.Length];
            for (int i = 0; i < m_ctrlCheckBoxes.Length; ++i)
            {
                m_ctrlCheckBoxes[i] = new CheckBox();
                m_ctrlCheckBoxes[i].Content = m_Entries[i].name;
                // Checked when the entry's bit is set; for example, an initial value of 5 (binary
                // 101) checks the entries for bits 0 and 2.
                m_ctrlCheckBoxes[i].IsChecked = (((a_nInitValue >> m_Entries[i].bitNr) & 1) == 1);
                m_ctrlCheckBoxes[i].Margin = new Thickness(5, 10, 5, 10);
                m_ctrlCheckBoxes[i].Checked += new RoutedEventHandler(CBitFieldDialog_CheckedChanged);
                m_ctrlCheckBoxes[i].Unchecked += new RoutedEventHandler(CBitFieldDialog_CheckedChanged);
                m_ctrlCheckBoxesPanel.Children.Add(m_ctrlCheckBoxes[i]);
            }
            // Runs once so the OK button reflects the initial value before any click.
            checkValid();
        }

        private void CBitFieldDialog_CheckedChanged(object sender, RoutedEventArgs e)
        {
            checkValid();
        }
        private void checkValid()
        {
            // Rebuilds the value from zero, so bits that no entry covers are always 0 even if they
            // were set in a_nInitValue.
            m_nValue = 0;
            for (int i = 0; i < m_ctrlCheckBoxes.Length; ++i)
            {
                if (m_ctrlCheckBoxes[i].IsChecked == true)
                    m_nValue |= 1 << m_Entries[i].bitNr;
            }
            Boolean bAllowed = false;
            foreach (int nValue in m_nAllowedCombinations)
            {
                UInt32 uintNvalue = (UInt32)nValue;
                if (m_nValue == uintNvalue)
                {
                    bAllowed = true;
                    break;
                }
            }

            m_ctrlOKButton.IsEnabled = bAllowed;
        }

        /// <summary>
        /// Returns the value from the last checkValid call, which matches the current checkboxes
        /// whether or not that value is allowed.
        /// </summary>
        public int getValue()
        {
            return m_nValue;
        }


    }

    /// <summary>
    /// Pairs a bit position with the text shown on its checkbox; both are fixed at construction.
    /// </summary>
    public class CBitFieldEntry
    {
        private int m_nBitNr;
        private String m_strName;

        public CBitFieldEntry(int a_nBitNr, String a_strName)
        {
            m_nBitNr = a_nBitNr;
            m_strName = a_strName;
        }

        public String name { get { return m_strName; } }
        public int    bitNr{ get { return m_nBitNr ; } }
    }
}
