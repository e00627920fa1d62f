using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using System.Windows.Media;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// Interaction logic for CFinishPage.xaml
	/// </summary>
	public partial class CFinishPage : CWizardPage
	{
		#region variables
		/// <summary>
		/// the current used language resource manager
		/// </summary>
		private CWPFLanguageResourceManager m_rm;
		#endregion variables

		#region constructor
		/// <summary>
		/// the standard constructor including the default language resource manager and the current database
		/// </summary>
		/// <param name="a_rm">the default language resource manager</param>
		/// <param name="a_database">the current database</param>
		public CFinishPage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
            InitializeComponent();
            // The logo comes from a resource lookup; if the resource is missing, the cast gives
            // null instead of throwing.
            this.logoImageSource = FindResource("firmwareUpdateImage") as ImageSource;

			m_rm = a_rm;
            m_rm.translateControl(this);
		}
		#endregion constructor

		#region public methods
		/// <summary>
		/// set an error text which is shown on this page
		/// </summary>
		/// <param name="a_strErrorMessage">the error message</param>
		public void setErrorText(string a_strErrorMessage)
		{
			// Switches the page to the error state: the OK image is collapsed and the error image
			// shown next to the message.
			m_ctrlFinishTextBlock.Text = a_strErrorMessage;
			m_ctrlOKImage.Visibility = Visibility.Collapsed;
			m_ctrlErrorImage.Visibility = Visibility.Visible;
		}
		#endregion
	}
}
