/*
 * A dialog that edits a named time value through a name text box and a time box control, and
 * translates its controls after they are built.
 */
using System.ComponentModel;
using System.Windows;

namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Interaction logic for CEditTimeDialog.xaml
	/// </summary>
	public partial class CEditTimeDialog : Window
	{
		public string parameterName {
			get {
				return m_ctrlNameTextBox.Text;
			}
			set {
				m_ctrlNameTextBox.Text = value;
			}
		}

		/// <summary>
		/// Returns the control itself, so callers read and set the time through it directly.
		/// </summary>
		public IXRIRIO.Common.Controls.CTimeBox timeBox {
			get {
				return m_ctrlTimeBox;
			}
		}

		public CEditTimeDialog()
		{
			InitializeComponent();

			CTrovisE71LanguageManager.ressourceManager.translateControl(this);
		}

		private void COKButton_Clicking(object a_sender, CancelEventArgs a_cancelEventArgs)
		{
			
		}

	}
}
