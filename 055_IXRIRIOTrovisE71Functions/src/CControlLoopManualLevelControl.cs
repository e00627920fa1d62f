/*
 * A WPF user control for manual operation of a control loop, together with a converter that
 * reduces its mode to a bool. An enable checkbox and two mutually exclusive move-up and move-down
 * toggle buttons feed evaluateControlMode. That method sets currentControlMode and keeps the
 * toggles consistent with it. The mode setter also picks the mode symbol. The converter gives true
 * for every mode except OffMode, so bound elements can tell whether the loop is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.TrovisE71Functions {
	#region CControlModeToBoolConverter

	public class CControlModeToBoolConverter : IValueConverter {
		#region IValueConverter methods

		/// <summary>
		/// Throws, so the converter only supports one-way bindings.
		/// </summary>
		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture) {
			throw new NotSupportedException(); // never used in this context
		}

		public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture) {
			// A value that is not a ControlMode throws InvalidCastException.
			CControlLoopManualLevelControl.ControlMode thisControlMode = (CControlLoopManualLevelControl.ControlMode)a_value;
			return thisControlMode != CControlLoopManualLevelControl.ControlMode.OffMode;
		}

		#endregion
	}

	#endregion

	public partial class CControlLoopManualLevelControl : UserControl, IManualLevelControl, System.ComponentModel.INotifyPropertyChanged {
		#region enums

		public enum ControlMode {
			OffMode,
			InactiveMode,
			ActiveDownMode,
			ActiveUpMode,
			ActiveSetpointMode
		}

		#endregion

		#region dependency properties 

		internal ControlMode currentControlMode {
			get {
				return (ControlMode)GetValue(currentControlModeProperty);
			}
			set {
				SetValue(currentControlModeProperty, value);
				// ActiveUpMode and ActiveDownMode clear the symbol. Every other mode, OffMode
				// included, shows the inactive symbol.
				m_ctrlControlLoopModeSymbol.Source = value == ControlMode.ActiveUpMode || value == ControlMode.ActiveDownMode ? null : inactiveSymbolSource;
			}
		}

		public static readonly DependencyProperty currentControlModeProperty =
			DependencyProperty.Register("currentControlMode", typeof(ControlMode), typeof(CControlLoopManualLevelControl), new FrameworkPropertyMetadata(ControlMode.OffMode));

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

		public static ImageSource inactiveSymbolSource { get; set; }
		public static string checkBoxToolTip { get; set; }
		public static string moveUpToggleButtonText { get; set; }
		public static string moveDownToggleButtonText { get; set; }
		#endregion

		#endregion

		#region instance props

		public string currentOperationValue { get; set; }

		public bool isLocalOperationEnabled { get; set; }

		public bool isRemoteOperationEnabled { get; set; }

		public string remoteOperationValue { get; set; }

		#endregion

		#region manual level control props


		#endregion

		#endregion

		#region construction

		public CControlLoopManualLevelControl() : base() {
			InitializeComponent();
		}

		#endregion

		#region methods

		#region public methods

		#endregion

		#region private methods

		/// <summary>
		/// Maps a click to a mode. Example: clicking Up while Down is checked sets ActiveUpMode and
		/// unchecks Down. Clicking a checked Up again, with enable still checked, sets InactiveMode
		/// and clears both toggles.
		/// </summary>
		private void evaluateControlMode(bool? a_isChecked, ControlMode a_controlMode) {
			if (a_isChecked.GetValueOrDefault()) {
				currentControlMode = a_controlMode;
				// Only the three modes passed by the click handlers are accepted;
				// ActiveSetpointMode or OffMode with a checked state throws.
				switch (a_controlMode) {
				case ControlMode.ActiveUpMode:
					evaluateToggleButtons(m_ctrlControlLoopMoveUpToggleButton);
					break;
				case ControlMode.ActiveDownMode:
					evaluateToggleButtons(m_ctrlControlLoopMoveDownToggleButton);
					break;
				case ControlMode.InactiveMode:
					evaluateToggleButtons(null);
					break;
				default:
					throw new ArgumentException("Unknown mode");
				}
			} else {
				// Unchecking the enable checkbox gives OffMode. Unchecking a toggle while enable
				// is checked, or while it is indeterminate (null is not false), gives
				// InactiveMode.
				if (m_ctrlControlLoopEnableCheckBox.IsChecked == false) {
					currentControlMode = ControlMode.OffMode;
				} else {
					currentControlMode = ControlMode.InactiveMode;
				}
				evaluateToggleButtons(null);
			}
		}

		/// <summary>
		/// Checks at most the one button passed; null clears both, so Up and Down are never checked
		/// together by this method.
		/// </summary>
		private void evaluateToggleButtons(ToggleButton a_toggleButton) {
			m_ctrlControlLoopMoveUpToggleButton.IsChecked = (a_toggleButton == m_ctrlControlLoopMoveUpToggleButton);
			m_ctrlControlLoopMoveDownToggleButton.IsChecked = (a_toggleButton == m_ctrlControlLoopMoveDownToggleButton);
		}

		#endregion

		#endregion

		#region events

		#region view events

		#region INotifyPropertyChanged

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void m_ctrlControlLoopEnableCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			CheckBox thisCheckbox = (CheckBox)a_sender;
			evaluateControlMode(thisCheckbox.IsChecked, ControlMode.InactiveMode);
		}

		private void m_ctrlControlLoopMoveDownToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			ToggleButton thisToggleButton = (ToggleButton)a_sender;
			evaluateControlMode(thisToggleButton.IsChecked, ControlMode.ActiveDownMode);
		}

		private void m_ctrlControlLoopMoveUpToggleButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
			ToggleButton thisToggleButton = (ToggleButton)a_sender;
			evaluateControlMode(thisToggleButton.IsChecked, ControlMode.ActiveUpMode);
		}

		#endregion

		#region model events

		#endregion

		#endregion
	}
}
