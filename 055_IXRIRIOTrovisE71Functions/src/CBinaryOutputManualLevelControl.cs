/*
 * A WPF user control for manual operation of a binary output, with static images and texts shared
 * by all instances. Its four manual level values are kept in backing fields. Each setter raises
 * PropertyChanged with the property's name, so bindings refresh when the communication adapter
 * writes a value. The checkbox and toggle click handlers read the control states.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions {
	public partial class CBinaryOutputManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged {
		#region properties

		#region public properties

		#region IManualLevelControl

		#endregion

		#region static props

		/// <summary>
		/// Static, so assigning any of these affects every instance of the control.
		/// </summary>
		public static ImageSource inactiveSymbolSource { get; set; }
		public static ImageSource activeSymbolSource { get; set; }
		public static string        binaryOutputActiveText { get; set; }
		public static string        binaryOutputInactiveText { get; set; }
		public static string        checkBoxToolTip { get; set; }

		#endregion

		#endregion

		#region instance props

		#endregion

		#region manual level control props

		private string m_strCurrentOperationValue = string.Empty;
		public string currentOperationValue {
			get {
				return m_strCurrentOperationValue;
			}
			set {
				// There is no equality check, so PropertyChanged fires on every assignment, even
				// with an unchanged value.
				m_strCurrentOperationValue = value;
				onPropertyChanged("currentOperationValue");
			}
		}

		private bool m_bIsLocalOperationEnabled = false;
		public bool isLocalOperationEnabled {
			get {
				return m_bIsLocalOperationEnabled;
			}
			set {
				m_bIsLocalOperationEnabled = value;
				onPropertyChanged("isLocalOperationEnabled");
			}
		}

		private bool m_bIsRemoteOperationEnabled = false;
		public bool isRemoteOperationEnabled {
			get {
				return m_bIsRemoteOperationEnabled;
			}
			set {
				m_bIsRemoteOperationEnabled = value;
				onPropertyChanged("isRemoteOperationEnabled");
			}
		}

		private string m_strRemoteOperationValue = string.Empty;
		public string remoteOperationValue {
			get {
				return m_strRemoteOperationValue;
			}
			set {
				m_strRemoteOperationValue = value;
				onPropertyChanged("remoteOperationValue");
			}
		}

		#endregion

		#endregion

		#region construction

		public CBinaryOutputManualLevelControl() : base() {
			InitializeComponent();
		}

		#endregion

		#region methods

		#region public methods

		#endregion

		#region private methods


		#endregion

		#endregion

		#region events

		#region view events

		#region INotifyPropertyChanged

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no subscribers, the event is null and nothing is raised.
		/// </summary>
		private void onPropertyChanged(string a_strPropertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(a_strPropertyName));
			}
		}

		#endregion

		private void m_ctrlBinaryOutputEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			CheckBox thisCheckbox = (CheckBox)a_sender;
			bool bIsChecked = thisCheckbox.IsChecked.GetValueOrDefault();
		}

		private void m_ctrlBinaryOutputOnOffToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			ToggleButton toggleButton = (ToggleButton)a_sender;
			bool bIsActive = toggleButton.IsChecked.GetValueOrDefault() ? true : false;
		}
		#endregion

		#region model events

		#endregion

		#endregion
	}
}
