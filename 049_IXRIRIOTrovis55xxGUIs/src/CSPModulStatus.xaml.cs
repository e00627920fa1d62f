/*
 * Edits two bits of a status byte through two checkboxes. Each box shows the inverse of its bool
 * field. On OK the bools are set back from the boxes, bit 0x40 follows checkBox1 and bit 0x80
 * follows checkBox2, and all other bits of m_Flags stay as they were.
 */
using System;
using System.Windows;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxCtls;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaction logic for CSPModulStatus.xaml
    /// </summary>
    public partial class CSPModulStatus : Window
    {
        public bool m_bLesbar, m_bBeschreibbar;
        public byte m_Flags;

        public CSPModulStatus()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Icon = Application.Current.MainWindow.Icon;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            String szTmp = String.Empty;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SPSTATUS_TITLE", ref szTmp)) Title = szTmp;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SPSTATUS_TXT_1", ref szTmp)) groupBox1.Header = szTmp;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SPSTATUS_TXT_2", ref szTmp)) checkBox1.Content = szTmp;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_SPSTATUS_TXT_3", ref szTmp)) checkBox2.Content = szTmp;
            cCancelButton1.translate();
            cOKButton1.translate();
            // A box is ticked when its bool is false.
            checkBox1.IsChecked = (!m_bLesbar);
            checkBox2.IsChecked = (!m_bBeschreibbar);
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            m_bLesbar = false == checkBox1.IsChecked.Value;
            m_bBeschreibbar = false == checkBox2.IsChecked.Value;
            int nFlags = m_Flags;
            // A ticked box sets its bit, and an unticked one clears it. Starting from m_Flags 0x05
            // with both boxes ticked, the result is 0xC5.
            if (m_bLesbar) nFlags &= (~0x40); else nFlags |= 0x40;
            if (m_bBeschreibbar) nFlags &= (~0x80); else nFlags |= 0x80;
            m_Flags = (byte)nFlags;
            DialogResult = true;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
