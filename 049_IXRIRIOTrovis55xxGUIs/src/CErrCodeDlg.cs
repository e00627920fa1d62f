/*
 * Shows a 16-bit error code as sixteen localized checkboxes, one per bit, and lets the user edit
 * it. Window_Loaded reads m_ushortErrCode into the boxes, and OK writes every box back into its
 * bit before closing with true.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.Trovis55xx;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.Trovis55xxGUIs
{
    public partial class CErrCodeDlg : Window
    {
        /// <summary>
        /// Carries the code into and out of the dialog: read on load, rewritten on OK.
        /// </summary>
        public ushort m_ushortErrCode;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public CErrCodeDlg()
        {
			Icon = System.Windows.Application.Current.MainWindow.Icon;
			Owner = System.Windows.Application.Current.MainWindow;
	        InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string tempString = string.Empty;
			// The title is replaced only when the lookup reports success.
			if (Globals.g_DBase.XMLGetTranslatedString("DLG_ERRCODE_TITLE", ref tempString))
			{
				this.Title = tempString;
			}

			// Index i pairs checkBox(i+1), DLG_ERR_(i+1) and bit i. For example, code 0x0005
			// checks checkBox1 and checkBox3.
			CheckBox[] ChkBox = {checkBox1,  checkBox2,  checkBox3,  checkBox4,
		                 	     checkBox5,  checkBox6,  checkBox7,  checkBox8,
								 checkBox9, checkBox10, checkBox11, checkBox12,
								checkBox13, checkBox14, checkBox15, checkBox16};

			string[] testArray = new string[] {
									 "DLG_ERR_1",  "DLG_ERR_2",  "DLG_ERR_3",  "DLG_ERR_4",
			                         "DLG_ERR_5",  "DLG_ERR_6",  "DLG_ERR_7",  "DLG_ERR_8",
			                         "DLG_ERR_9", "DLG_ERR_10", "DLG_ERR_11", "DLG_ERR_12",
			                        "DLG_ERR_13", "DLG_ERR_14", "DLG_ERR_15", "DLG_ERR_16"
			};

            int n = ChkBox.Length;
			int i;
			for(i = 0; i < n; i++)
			{
				Globals.g_DBase.XMLGetTranslatedString(testArray[i], ref tempString);
				ChkBox[i].Content = tempString;
				ChkBox[i].IsChecked = ((0 != ((1 << i) & m_ushortErrCode))?true:false);
			}

			cCancelButton1.translate();
			cOKButton1.translate();
		}

		private void cOKButton1_Click(object sender, RoutedEventArgs e)
		{

			// All 16 bits are set or cleared, so the result depends only on the boxes. For
			// example, boxes 2 and 16 checked give 0x8002.
			CheckBox[] ChkBox = {checkBox1, checkBox2, checkBox3, checkBox4,
		                         checkBox5, checkBox6, checkBox7, checkBox8,
								 checkBox9, checkBox10,checkBox11,checkBox12,
								 checkBox13,checkBox14,checkBox15,checkBox16};
			int idx = 0;
			int n = ChkBox.Length;
			while(idx < n)
			{
				if(ChkBox[idx].IsChecked == true)
					this.m_ushortErrCode |= (ushort)(1 << idx);
				else
					this.m_ushortErrCode &= (ushort)(~(1 << idx));
				idx++;
			}

			DialogResult = true;
		}

		private void cCancelButton1_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
    }
}
