/*
 * A WPF user control for manual operation of an analog output. A checkbox turns manual mode on or
 * off, and a toggle button switches the output active or inactive. The isActive setter also swaps
 * the mode symbol and the button caption, using images and texts held in static properties shared
 * by every instance. The IManualLevelControl properties are plain storage for the ids and values
 * the communication adapter uses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions {
	public partial class CAnalogOutputManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged {
		#region dependency properties 

		internal bool isManualMode {
			get {
				return (bool)GetValue(isManualModeProperty);
			}
			set {
				SetValue(isManualModeProperty, value);
			}
		}


		public static readonly DependencyProperty isManualModeProperty =
			DependencyProperty.Register("isManualMode", typeof(bool), typeof(CAnalogOutputManualLevelControl), new FrameworkPropertyMetadata(false));

		internal bool isActive {
			get {
				return (bool)GetValue(isActiveProperty);
			}
			set {
				SetValue(isActiveProperty, value);
				// Visuals change only when isActive is set through this CLR wrapper; a binding or
				// a direct SetValue would skip these lines. The static sources must be assigned
				// beforehand or null is shown.
				m_ctrlAnalogOutputModeSymbol.Source = isActive ? activeSymbolSource : inactiveSymbolSource;
				m_ctrlAnalogOutputOnOffToggleButton.Content = isActive ? analogOutputActiveText : analogOutputInactiveText;
			}
		}

		public static readonly DependencyProperty isActiveProperty =
			DependencyProperty.Register("isActice", typeof(bool), typeof(CAnalogOutputManualLevelControl), new FrameworkPropertyMetadata(false));

		#endregion

		#region properties

		#region public properties

		#region IManualLevelControl

		public string localOperationEnabledSspId { get; set; }

		public string remoteOperationEnabledSspId { get; set; }

		public string remoteOperationValueSspId { get; set; }
		
		public string currentOperationValueSspId { get; set; }

		#endregion

		#region static props

		/// <summary>
		/// Static, so assigning any of these affects every instance of the control.
		/// </summary>
		public static ImageSource inactiveSymbolSource { get; set; }
		public static ImageSource activeSymbolSource { get; set; }
		public static string        analogOutputActiveText { get; set; }
		public static string        analogOutputInactiveText { get; set; }
		public static string        checkBoxToolTip { get; set; }

		#endregion

		#endregion

		#region instance props

		#endregion

		#region manual level control props

		/// <summary>
		/// The cyclic read handler writes the current value and the local-enabled flag here.
		/// </summary>
		public string currentOperationValue { get; set; }
		
		public bool isLocalOperationEnabled { get; set; }
		
		public bool isRemoteOperationEnabled { get; set; }

		public string remoteOperationValue { get; set; }

		#endregion

		#endregion

		#region construction

		public CAnalogOutputManualLevelControl() : base() {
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

		#endregion

		private void m_ctrlAnalogOutputEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			CheckBox thisCheckbox = (CheckBox)a_sender;
			if (thisCheckbox.IsChecked.GetValueOrDefault()) {
				isManualMode = true;
			} else {
				// isActive is cleared before manual mode is left, so the symbol and caption go
				// back to inactive, and the toggle is unchecked so it matches.
				isActive = false;
				isManualMode = false;
				m_ctrlAnalogOutputOnOffToggleButton.IsChecked = false;
			}
		}

		private void m_ctrlAnalogOutputOnOffToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			ToggleButton toggleButton = (ToggleButton)a_sender;
			// An indeterminate (null) IsChecked counts as inactive.
			isActive = toggleButton.IsChecked.GetValueOrDefault() ? true : false;
		}

		#endregion

		#region model events

		#endregion

		#endregion
	}
}
