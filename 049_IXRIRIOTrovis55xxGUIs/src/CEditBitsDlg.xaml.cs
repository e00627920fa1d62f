/*
 * Shows a bit-mask editor for a hex-encoded field and rejects the edit if the mask holds more than
 * three runs of set bits. The caller fills the public fields and then shows the dialog.
 * Window_Loaded hands the hex string and scaled limits to cBitsCtrl1. cOKButton1_Clicking and
 * cOKButton1_Click each read the bits back and count runs. Clicking reports an error and cancels
 * when there are more than three, and Click closes the dialog with DialogResult true otherwise.
 * PositionChanged turns the bit index under the cursor into a range text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxCtls;
using IXRIRIO.StandardTrovisCommonTools3;
using System.ComponentModel;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaction logic for CEditBitsDlg.xaml
    /// </summary>
    public partial class CEditBitsDlg : Window
    {
        public double m_max, m_min, m_factor;
        public string m_strMax, m_strMin;
        public String m_strData, m_strName, m_strPosition, m_strUnit;
        public bool m_bMoreThanThree;

        public IApplicationInfo a_applicationInfo;

        /// <summary>
        /// Application.Current.MainWindow must exist here, because its Icon is read before the
        /// dialog is built.
        /// </summary>
        public CEditBitsDlg()
        {
            m_bMoreThanThree = false;
            Icon = Application.Current.MainWindow.Icon;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            String szTmp = String.Empty;
            // The translated text is assigned only when the lookup succeeds, so the XAML default
            // stays otherwise.
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_EDITBITS_TITLE", ref szTmp)) Title = szTmp;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_EDITBITS_TXT_1", ref szTmp)) label_position.Content = szTmp;
            cCancelButton1.translate();
            cOKButton1.translate();
            cBitsCtrl1.SetBits(ref m_strData);
            cBitsCtrl1.m_min = m_min;
            // The upper limit is the bit count times m_max times m_factor. Two hex characters make
            // one byte of eight bits, so "FF00FF" with m_max 1 and m_factor 1 gives 6 / 2 * 8 =
            // 24.
            cBitsCtrl1.m_max = m_max * m_strData.Length / 2.0 * 8 * m_factor;
            textBox_name.Text = m_strName;
            label_unit.Content = m_strUnit;
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            //Anzahl gesetzter Bereiche ermitteln
            m_strData = string.Empty;
            cBitsCtrl1.GetBits(ref m_strData);
            bool bOld = false;
            int n = 0;
            // A run ends at each set-to-clear change, read most significant bit first. bOld
            // carries across byte borders, so a run spanning two bytes counts once. For "F0F0"
            // (11110000 11110000) n is 2.
            for (int i = 0; i < m_strData.Length; i += 2)
            {
                Byte b = Convert.ToByte(m_strData.Substring(i, 2), 16);
                for (int j = 0; j < 8; j++)
                {
                    int t = 0x80 >> j;
                    bool bNew = (b & t) > 0;
                    if ((!bNew) && bOld) n++;
                    bOld = bNew;
                }
            }
            // A run still open at the last bit has no clearing change after it, so it is counted
            // here.
            if (bOld) n++;
            //Anzahl überprüfen
            if (n > 3)
            {
                m_bMoreThanThree = true;
                return;
            }
            else DialogResult = true;
        }

        private void cBitsCtrl1_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void cOKButton1_Clicking(object sender, CancelEventArgs e)
        {
            //Anzahl gesetzter Bereiche ermitteln
            m_strData = string.Empty;
            cBitsCtrl1.GetBits(ref m_strData);
            bool bOld = false;
            int n = 0;
            for (int i = 0; i < m_strData.Length; i += 2)
            {
                Byte b = Convert.ToByte(m_strData.Substring(i, 2), 16);
                for (int j = 0; j < 8; j++)
                {
                    int t = 0x80 >> j;
                    bool bNew = (b & t) > 0;
                    // Same run count as in cOKButton1_Click, so the check can run before that
                    // handler.
                    if ((!bNew) && bOld) n++;
                    bOld = bNew;
                }
            }
            if (bOld) n++;
            //Anzahl überprüfen
            if (n > 3)
            {
                m_bMoreThanThree = true;
            }
            else m_bMoreThanThree = false;

            if (m_bMoreThanThree)
            {
                String error_text = String.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_TOOMANYFIELDS", ref error_text);
                StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(error_text, String.Empty, a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                e.Cancel = true; // Don't call the OKButton click routine
                DialogResult = null; // Just to be sure dialog is not closed since cancel is set.
            }
        }

        private void cBitsCtrl1_PositionChanged(object sender, RoutedPropertyChangedEventArgs<Int32> e)
        {
            int nValue = e.NewValue;
            string pos;
            if (nValue >= 0)
            {
                // The reciprocal of m_factor is rounded to an integer step count. With m_factor
                // 0.25 the factor is 4, m_max is 1 and nValue is 5, so hh is 1, mm is 1, hh2 is 1
                // and mm2 is 2, giving "01:01 - 01:02 ".
                int factor = (int)((1.0 / m_factor) + 0.5);
                int hh = (nValue * (int)m_max) / factor;
                int hh2 = ((nValue + 1) * (int)m_max) / factor;
                if (factor > 1)
                {
                    int mm = (nValue * (int)m_max) % factor;
                    int mm2 = ((nValue + 1) * (int)m_max) % factor;
                    pos = String.Format("{0:d2}:{1:d2} - {2:d2}:{3:d2} ", hh, mm, hh2, mm2);
                }
                else
                {
                    // When the factor is 1 or less, only the quotients are shown, as "hh - hh2".
                    pos = String.Format("{0:d2} - {1:d2}", hh, hh2);
                }
            }
            else pos = String.Empty;
            textBox_position.Text = pos;
        }
    }
}
