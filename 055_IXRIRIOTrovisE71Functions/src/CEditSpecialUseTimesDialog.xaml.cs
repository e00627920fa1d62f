/*
 * A dialog for choosing a start and end date, each with a quarter-hour time, plus an operation
 * mode. Times are kept as quarter-hour counts from midnight, which equal hour * 4 + minute index.
 * The time selection handlers keep these counts in step with the hour and minute combo boxes, and
 * setTimeComboBoxSelectedIndex turns a count back into selections. Day lists are rebuilt from the
 * static monthDetailsList, so that list must be filled before any dialog is built. The OK handler
 * keeps the dialog open unless the start comes before the end or the mode is inactive.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Interaction logic for CEditSpecialUseTimesDialog.xaml
	/// </summary>
	public partial class CEditSpecialUseTimesDialog : Window
	{
		/// <summary>
		/// Set only through changeOperationMode and read by the OK check.
		/// </summary>
		internal OperationMode currentOperationMode {
			get;
			set;
		}

		/// <summary>
		/// Quarter hours since midnight, from 0 to 96 because hour 24 is allowed; for example 13:30
		/// gives 13 * 4 + 2 = 54.
		/// </summary>
		internal int startQuarterCount {
			get;
			set;
		}

		internal int endQuarterCount {
			get;
			set;
		}

		/// <summary>
		/// Static, so every instance shows the same text when the OK check fails.
		/// </summary>
		internal static string errorString {
			get;
			set;
		}

		internal static string errorCaption {
			get;
			set;
		}

		/// <summary>
		/// Looked up by month number in initDayComboBox, where daysCount sets the length of the day
		/// list; its Values also fill both month combo boxes.
		/// </summary>
		internal static SortedList<int, TMonthDetails> monthDetailsList {
			get;
			set;
		}

		public enum OperationMode
		{
			OffMode = 0,
			NominalMode = 1,
			ReducedMode = 2,
			/// <summary>
			/// This mode turns off every date and time combo box and always passes the OK check.
			/// </summary>
			InactiveMode = 100
		}

		public CEditSpecialUseTimesDialog(int a_nStartMonth, int a_nStartDay, int a_nStartQuarterCount, int a_nEndMonth, int a_nEndDay, int a_nEndQuarterCount, OperationMode a_nOperationMode)
		{
			InitializeComponent();

			// A zero in any date part falls back to today at the current full hour; for example
			// 14:37 gives 14 * 4 = 56, shown as 14:00.
			if (a_nStartMonth == 0 || a_nStartDay == 0 || a_nEndMonth == 0 || a_nEndDay == 0) {
				a_nStartMonth = System.DateTime.Now.Month;
				a_nStartDay = System.DateTime.Now.Day;
				a_nEndMonth = System.DateTime.Now.Month;
				a_nEndDay = System.DateTime.Now.Day;

				startQuarterCount = System.DateTime.Now.Hour * 4;
				endQuarterCount = System.DateTime.Now.Hour * 4;
			}
			else {
				startQuarterCount = a_nStartQuarterCount;
				endQuarterCount = a_nEndQuarterCount;
			}

			m_ctrlStartMonthComboBox.ItemsSource = monthDetailsList.Values;
			m_ctrlEndMonthComboBox.ItemsSource = monthDetailsList.Values;

			initDayComboBox(m_ctrlStartDayComboBox, a_nStartMonth);
			initDayComboBox(m_ctrlEndDayComboBox, a_nEndMonth);

			// There are 25 entries so that hour 24 can mark the end of a day;
			// refreshTimeMinuteComboBox then limits its minutes to "00".
			List<string> hourList = new List<string>(25);

			for (int i = 0; i <= 24; i++) {
				hourList.Add(System.Convert.ToString(i));
			}

			m_ctrlStartTimeHourComboBox.ItemsSource = hourList;
			m_ctrlEndTimeHourComboBox.ItemsSource = hourList;

			List<string> minuteList = new List<string>(4) { "00", "15", "30", "45" };

			m_ctrlStartTimeMinuteComboBox.ItemsSource = minuteList;
			m_ctrlEndTimeMinuteComboBox.ItemsSource = minuteList;

			// Index month - 1 matches key month only when the keys of monthDetailsList run without
			// gaps from 1.
			m_ctrlStartMonthComboBox.SelectedIndex = a_nStartMonth - 1;
			m_ctrlStartDayComboBox.SelectedIndex = a_nStartDay - 1;
			m_ctrlEndMonthComboBox.SelectedIndex = a_nEndMonth - 1;
			m_ctrlEndDayComboBox.SelectedIndex = a_nEndDay - 1;

			setTimeComboBoxSelectedIndex(m_ctrlStartTimeHourComboBox, m_ctrlStartTimeMinuteComboBox, startQuarterCount);
			setTimeComboBoxSelectedIndex(m_ctrlEndTimeHourComboBox, m_ctrlEndTimeMinuteComboBox, endQuarterCount);

			// An unknown mode throws here, so the dialog can't be built with it.
			switch (a_nOperationMode) {
				case OperationMode.OffMode: m_ctrlOffRadioButton.IsChecked = true; break;
				case OperationMode.NominalMode: m_ctrlNominalRadioButton.IsChecked = true; break;
				case OperationMode.ReducedMode: m_ctrlReducedRadioButton.IsChecked = true; break;
				case OperationMode.InactiveMode: m_ctrlInactivRadioButton.IsChecked = true; break;
				default: throw new System.ArgumentException("Unknown operation mode!");
			}
		}

		private void m_ctrlOffRadioButton_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
		{
			changeOperationMode(OperationMode.OffMode, true);
		}

		private void m_ctrlNominalRadioButton_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
		{
			changeOperationMode(OperationMode.NominalMode, true);
		}

		private void m_ctrlReducedRadioButton_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
		{
			changeOperationMode(OperationMode.ReducedMode, true);
		}

		private void m_ctrlRadioButtonInactiv_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
		{
			changeOperationMode(OperationMode.InactiveMode, false);
		}

		private void m_ctrlStartMonthComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
		{
			ComboBox ctrlStartMonthComboBox = (ComboBox)a_sender;

			// Rebuilds the day list for the length of the new month, keeping the old index.
			initDayComboBox(m_ctrlStartDayComboBox, ctrlStartMonthComboBox.SelectedIndex + 1);

			// When the rebuilt list leaves no day selected, the last day of the month is chosen.
			if (m_ctrlStartDayComboBox.SelectedIndex == -1) {
				m_ctrlStartDayComboBox.SelectedIndex = m_ctrlStartDayComboBox.Items.Count - 1;
			}
		}

		private void m_ctrlEndMonthComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
		{
			ComboBox ctrlEndMonthComboBox = (ComboBox)a_sender;

			initDayComboBox(m_ctrlEndDayComboBox, ctrlEndMonthComboBox.SelectedIndex + 1);

			if (m_ctrlEndDayComboBox.SelectedIndex == -1) {
				m_ctrlEndDayComboBox.SelectedIndex = m_ctrlEndDayComboBox.Items.Count - 1;
			}
		}

		private void m_ctrlStartTimeComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
		{
			refreshTimeMinuteComboBox(m_ctrlStartTimeHourComboBox, m_ctrlStartTimeMinuteComboBox);

			// Rebuilds the count from the indices; for example hour index 8 and minute index 3
			// give 35, which is 08:45.
			startQuarterCount = m_ctrlStartTimeHourComboBox.SelectedIndex * 4
				+ m_ctrlStartTimeMinuteComboBox.SelectedIndex;
		}

		private void m_ctrlEndTimeComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
		{
			refreshTimeMinuteComboBox(m_ctrlEndTimeHourComboBox, m_ctrlEndTimeMinuteComboBox);

			endQuarterCount = m_ctrlEndTimeHourComboBox.SelectedIndex * 4
				+ m_ctrlEndTimeMinuteComboBox.SelectedIndex;
		}


		private void COKButton_Clicking(object a_sender, CancelEventArgs a_cancelEventArgs)
		{
			// The checks compare combo indices, which are month - 1 and day - 1. Equal start and
			// end, or a range that wraps past the year's end, fail unless the mode is inactive.
			if (m_ctrlStartMonthComboBox.SelectedIndex < m_ctrlEndMonthComboBox.SelectedIndex) {
				return;
			}
			else if (m_ctrlStartMonthComboBox.SelectedIndex == m_ctrlEndMonthComboBox.SelectedIndex
				&& m_ctrlStartDayComboBox.SelectedIndex < m_ctrlEndDayComboBox.SelectedIndex) {
				return;
			}
			else if (m_ctrlStartMonthComboBox.SelectedIndex == m_ctrlEndMonthComboBox.SelectedIndex
				&& m_ctrlStartDayComboBox.SelectedIndex == m_ctrlEndDayComboBox.SelectedIndex
				&& startQuarterCount < endQuarterCount) {
				return;
			}
			else if (currentOperationMode == OperationMode.InactiveMode) {
				return;
			}

			// Cancelling keeps the dialog open so the user can correct the range.
			a_cancelEventArgs.Cancel = true;
			MessageBox.Show(this, errorString, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Passing false disables every date and time combo box, which is how the inactive mode
		/// locks them.
		/// </summary>
		private void changeOperationMode(OperationMode a_operationMode, bool a_bEnable)
		{
			currentOperationMode = a_operationMode;

			m_ctrlStartTimeHourComboBox.IsEnabled = a_bEnable;
			m_ctrlStartTimeMinuteComboBox.IsEnabled = a_bEnable;
			m_ctrlEndTimeHourComboBox.IsEnabled = a_bEnable;
			m_ctrlEndTimeMinuteComboBox.IsEnabled = a_bEnable;
			m_ctrlEndDayComboBox.IsEnabled = a_bEnable;
			m_ctrlEndMonthComboBox.IsEnabled = a_bEnable;
			m_ctrlStartDayComboBox.IsEnabled = a_bEnable;
			m_ctrlStartMonthComboBox.IsEnabled = a_bEnable;
		}

		private void initDayComboBox(ComboBox a_ctrlComboBox, int a_nMonthId)
		{
			// The index is saved before Clear, which drops the selection, so that the same day
			// position can be restored.
			int nOldSelectIndex = a_ctrlComboBox.SelectedIndex;

			a_ctrlComboBox.Items.Clear();

			int nDaysCount = monthDetailsList[a_nMonthId].daysCount;

			for (int i = 1; i <= nDaysCount; i++) {
				a_ctrlComboBox.Items.Add(System.Convert.ToString(i));
			}

			a_ctrlComboBox.SelectedIndex = nOldSelectIndex;
		}

		private void refreshTimeMinuteComboBox(ComboBox a_ctrlTimeHourComoboBox, ComboBox a_ctrlTimeMinuteComboBox)
		{
			// Hour index 24 allows only minute 00, so the latest time is 24:00 and the quarter
			// count tops out at 96.
			if (a_ctrlTimeHourComoboBox.SelectedIndex == 24) {
				a_ctrlTimeMinuteComboBox.ItemsSource = new List<string>() { "00" };
				a_ctrlTimeMinuteComboBox.SelectedIndex = 0;
			}
			else {
				// The full list is built again only after it was cut to one entry, and then the
				// minute resets to 00.
				if (a_ctrlTimeMinuteComboBox.Items.Count != 4) {
					a_ctrlTimeMinuteComboBox.ItemsSource = new List<string>(4) { "00", "15", "30", "45" };
					a_ctrlTimeMinuteComboBox.SelectedIndex = 0;
				}

				// Whichever pair is refreshed, this also makes sure the end day has a selection.
				if (m_ctrlEndDayComboBox.SelectedIndex == -1) {
					m_ctrlEndDayComboBox.SelectedIndex = m_ctrlEndDayComboBox.Items.Count - 1;
				}
			}
		}

		private void setTimeComboBoxSelectedIndex(ComboBox m_ctrlHourComboBox, ComboBox m_ctrlMinuteComboBox, int a_nTimePoint)
		{
			// Each count is 15 minutes; for example 54 gives 810 minutes, which is hour 13 (810 /
			// 60) and minute index 2 (810 % 60 = 30, and 30 / 15 = 2).
			m_ctrlHourComboBox.SelectedIndex = (a_nTimePoint * 15) / 60;
			m_ctrlMinuteComboBox.SelectedIndex = ((a_nTimePoint * 15) % 60) / 15;
		}
	}
}
