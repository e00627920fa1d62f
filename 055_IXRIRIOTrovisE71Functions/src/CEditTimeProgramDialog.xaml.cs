/*
 * Runs a dialog for editing seven weekday time programs, each shown by its own CTimeProgramControl
 * and loaded from one of seven hex strings in Monday-to-Sunday order. Each control's checkbox puts
 * it into the current selection, which m_selectedTimeProgramControlsList mirrors. A bit field edit
 * on a checked control is copied to every other selected control, and its highlighted index
 * follows to them too. Quick-select buttons set a weekday flag mask, turn it into checkbox states,
 * and then rebuild the selection list from those checkboxes. The OK click is cancelled while any
 * control reports a time period failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.CommonWPFControls;

//==========================================================================
namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CEditTimeProgramDialog.xaml
    /// </summary>
    public partial class CEditTimeProgramDialog : Window
    {
        //======================================================================
        public CEditTimeProgramDialog()
        {
            InitializeComponent();
            // The list keeps the same Monday-to-Sunday order as the named controls and is used
            // wherever all seven must be walked, such as the OK check and the selection rebuild.
            m_timeProgramControlsList = new List<CTimeProgramControl>(7)
            {
                m_ctrlTimeProgramControl1,
                m_ctrlTimeProgramControl2,
                m_ctrlTimeProgramControl3,
                m_ctrlTimeProgramControl4,
                m_ctrlTimeProgramControl5,
                m_ctrlTimeProgramControl6,
                m_ctrlTimeProgramControl7
            };

            foreach (CTimeProgramControl timeProgramControl in m_timeProgramControlsList)
            {
                // All seven controls share the same three handlers, and each handler works out
                // which time program raised the event by walking up the visual tree from the
                // sender.
                timeProgramControl.m_ctrlBitFieldControl.BitFieldItemStateChanged += new EventHandler(CBitFieldControl_BitFieldItemStateChanged);
                timeProgramControl.m_ctrlBitFieldControl.HighlightedIndexChanged += new HighlightedIndexChangedEventHandler(CBitFieldControl_HighlightedIndexChanged);
                timeProgramControl.m_ctrlCheckBox.Click += new RoutedEventHandler(CTimeProgramControl_m_ctrlCheckBox_Click);
            }
        }

        //======================================================================
        internal static string errorString { get; set; }
        /// <summary>
        /// Together with errorString, these static texts are shared by every dialog instance and
        /// form the message and caption shown when OK is refused; nothing in this class assigns
        /// them.
        /// </summary>
        internal static string errorCaption { get; set; }

        //======================================================================
        public CEditTimeProgramDialog(IList<string> a_weekdayHexStringsList, int a_nSelectedWeekdayIndex, string a_strDefaultValue) : this()
        {
            // The chained parameterless constructor has already wired the events, and a null list
            // or one not holding exactly seven strings is rejected before any control is
            // initialised.
            if (null == a_weekdayHexStringsList)
            {
                throw new ArgumentNullException("The list of weekdays may not be null!");
            }

            if (7 != a_weekdayHexStringsList.Count)
            {
                throw new ArgumentOutOfRangeException("The count of weekdays must be 7!");
            }
            // The default string is stored unchecked and is only applied later, when the default
            // value button is pressed.
            m_defaultValue = a_strDefaultValue;

            m_ctrlTimeProgramControl1.init(a_weekdayHexStringsList[0]);
            m_ctrlTimeProgramControl2.init(a_weekdayHexStringsList[1]);
            m_ctrlTimeProgramControl3.init(a_weekdayHexStringsList[2]);
            m_ctrlTimeProgramControl4.init(a_weekdayHexStringsList[3]);
            m_ctrlTimeProgramControl5.init(a_weekdayHexStringsList[4]);
            m_ctrlTimeProgramControl6.init(a_weekdayHexStringsList[5]);
            m_ctrlTimeProgramControl7.init(a_weekdayHexStringsList[6]);

            CTimeProgramControl selectedTimeProgramControl = null;
            // Indexes 0 to 6 choose the single control that starts out checked and selected; any
            // other value, such as -1 or 7, opens the dialog with nothing selected.
            switch (a_nSelectedWeekdayIndex)
            {
                case 0:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl1;
                    break;
                case 1:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl2;
                    break;
                case 2:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl3;
                    break;
                case 3:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl4;
                    break;
                case 4:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl5;
                    break;
                case 5:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl6;
                    break;
                case 6:
                    selectedTimeProgramControl = m_ctrlTimeProgramControl7;
                    break;
                default:
                    break;
            }

            if (null != selectedTimeProgramControl)
            {
                // Setting IsChecked from code does not raise the checkbox Click event, so the
                // selection list is updated by hand next to it.
                selectedTimeProgramControl.m_ctrlCheckBox.IsChecked = true;
                m_selectedTimeProgramControlsList.Add(selectedTimeProgramControl);
            }

        }

        //======================================================================
        private void CBitFieldControl_BitFieldItemStateChanged(object a_sender, EventArgs a_eventArgs)
        {
            CTimeProgramControl timeProgramControl = findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            if (null == timeProgramControl)
            {
                return;
            }

            // Editing a day that is not checked makes it the only selection: every previously
            // selected control is unchecked, the list is cleared, and this edit is not copied to
            // any other day.
            if (!timeProgramControl.m_ctrlCheckBox.IsChecked.GetValueOrDefault())
            {
                foreach (CTimeProgramControl selectedTimeProgramControl in m_selectedTimeProgramControlsList)
                {
                    selectedTimeProgramControl.m_ctrlCheckBox.IsChecked = false;
                }
                m_selectedTimeProgramControlsList.Clear();

                timeProgramControl.m_ctrlCheckBox.IsChecked = true;
                m_selectedTimeProgramControlsList.Add(timeProgramControl);
            }
            else
            {
                // The direct cast assumes the sender is a CBitFieldControl, which holds because
                // the constructor attaches this handler only to each control's
                // m_ctrlBitFieldControl.
                CBitFieldControl bitFieldControl = (CBitFieldControl)a_sender;

                foreach (CTimeProgramControl selectedTimeProgramControl in m_selectedTimeProgramControlsList)
                {
                    if (selectedTimeProgramControl != timeProgramControl)
                    {
                        // The complete state set is copied across, not just the changed item; for
                        // example, with Monday, Tuesday and Friday checked, an edit on Tuesday
                        // overwrites Monday and Friday with Tuesday's states.
                        selectedTimeProgramControl.m_ctrlBitFieldControl.bitFieldItemStates = bitFieldControl.bitFieldItemStates;
                        // Each receiving control re-runs validate because its states were changed
                        // from outside its own editing.
                        selectedTimeProgramControl.validate();
                    }
                }
            }
        }

        //======================================================================
        private void CBitFieldControl_HighlightedIndexChanged(object a_sender, CHighlightedIndexChangedEventArgs a_highlightedIndexChangedEventArgs)
        {
            CTimeProgramControl timeProgramControl = findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            // Highlighting from an unchecked day stays local to that day and is not mirrored to
            // the others.
            if ((null == timeProgramControl)
                || !timeProgramControl.m_ctrlCheckBox.IsChecked.GetValueOrDefault())
            {
                return;
            }

            foreach (CTimeProgramControl selectedTimeProgramControl in m_selectedTimeProgramControlsList)
            {
                // The sender is also in the list, so it is simply given its own index again.
                selectedTimeProgramControl.m_ctrlBitFieldControl.highlightedIndex = a_highlightedIndexChangedEventArgs.highlightedIndex;
            }
        }

        //======================================================================
        private void COKButton_Clicking(object a_sender, CancelEventArgs a_cancelEventArgs)
        {
            // The loop stops at the first failing control, so only one error box appears, and
            // setting Cancel keeps the dialog open.
            foreach (CTimeProgramControl timeProgramControl in m_timeProgramControlsList)
            {
                if (timeProgramControl.isTimePeriodFailure)
                {
                    a_cancelEventArgs.Cancel = true;
                    MessageBox.Show(this, errorString, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                }
            }
        }

        //======================================================================
        private void CTimeProgramControl_m_ctrlCheckBox_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            CTimeProgramControl timeProgramControl = findNextTimeProgramControlInVisualTree(a_sender as DependencyObject);
            if (null == timeProgramControl)
            {
                return;
            }

            // The Contains checks keep the list free of duplicates and skip removing a control
            // that was never added.
            if (timeProgramControl.m_ctrlCheckBox.IsChecked.GetValueOrDefault())
            {
                if (!m_selectedTimeProgramControlsList.Contains(timeProgramControl))
                {
                    m_selectedTimeProgramControlsList.Add(timeProgramControl);
                }
            }
            else
            {
                if (m_selectedTimeProgramControlsList.Contains(timeProgramControl))
                {
                    m_selectedTimeProgramControlsList.Remove(timeProgramControl);
                }
            }
        }

        //======================================================================
        private void m_ctrlMoToSuButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // The mask is replaced rather than combined, so MoToFr pressed after SaToSu leaves
            // only Monday to Friday checked; the list is then rebuilt because programmatic
            // IsChecked changes raise no Click.
            setWeekDayState(WeekDayStates.MondayToSunday);
            updateSelectedTimeProgramControlsList();
        }

        //======================================================================
        private void m_ctrlMoToFrButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            setWeekDayState(WeekDayStates.MondayToFriday);
            updateSelectedTimeProgramControlsList();
        }
        //======================================================================
        private void m_ctrlSaToSuButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            setWeekDayState(WeekDayStates.SaturdayToSunday);
            updateSelectedTimeProgramControlsList();
        }

        //======================================================================
        private void m_ctrlResetButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Clearing all seven bits gives mask & ~127 = 0, which unchecks every day; the list is
            // then emptied directly instead of being rebuilt.
            updateWeekDayStates(WeekDayStates.MondayToSunday, false);
            m_selectedTimeProgramControlsList.Clear();
        }

        //======================================================================
        private void m_ctrlDefaultValueButton_Click(object aSender, RoutedEventArgs aRoutedEventArgs)
        {
            // Every selected day is overwritten with the stored default string, and with nothing
            // selected the button does nothing.
            foreach (CTimeProgramControl selectedTimeProgramControl in m_selectedTimeProgramControlsList)
            {
                selectedTimeProgramControl.hexEncodedString = m_defaultValue;
            }
        }

        //======================================================================
        /// <summary>
        /// Goes UP in visual hierarchy to find next  CTimeProgramControl 
        /// </summary>
        /// <param name="a_dependencyObject">visual element from which visual tree traversal begins</param>
        /// <returns>CTimeProgramControl or null, if CTimeProgramControl not found</returns>
        private CTimeProgramControl findNextTimeProgramControlInVisualTree(DependencyObject a_dependencyObject)
        {
            // The search begins at the parent rather than the object itself and returns null once
            // it reaches the tree root without a match.
            CTimeProgramControl foundTimeProgramControl = null;
            while (null != (a_dependencyObject = VisualTreeHelper.GetParent(a_dependencyObject)))
            {
                foundTimeProgramControl = a_dependencyObject as CTimeProgramControl;
                if (null != foundTimeProgramControl)
                {
                    break;
                }
            }

            return foundTimeProgramControl;
        }

        //======================================================================
        [Flags]
        private enum WeekDayStates : Int32
        {
            /// <summary>
            /// Each day has one bit, from Monday = 1 to Sunday = 64, so MondayToFriday = 31,
            /// SaturdayToSunday = 96 and MondayToSunday = 127.
            /// </summary>
            None = 0,
            Monday = 1 << 0,
            Tuesday = 1 << 1,
            Wednesday = 1 << 2,
            Thursday = 1 << 3,
            Friday = 1 << 4,
            MondayToFriday = WeekDayStates.Monday | WeekDayStates.Tuesday | WeekDayStates.Wednesday | WeekDayStates.Thursday | WeekDayStates.Friday,
            Saturday = 1 << 5,
            Sunday = 1 << 6,
            SaturdayToSunday = WeekDayStates.Saturday | WeekDayStates.Sunday,
            MondayToSunday = WeekDayStates.Monday | WeekDayStates.Tuesday | WeekDayStates.Wednesday | WeekDayStates.Thursday | WeekDayStates.Friday | WeekDayStates.Saturday | WeekDayStates.Sunday
        }

        //======================================================================
        private bool isWeekDayStateSet(WeekDayStates a_weekDayState)
        {
            // Every bit of the argument must be set; for example, with the mask at 31, Friday (16)
            // gives true and Saturday (32) gives 31 & 32 = 0, so false, and None is always true.
            return ((this.m_weekDayStates & a_weekDayState) == a_weekDayState);
        }

        //======================================================================
        private void setWeekDayState(WeekDayStates a_weekDayState)
        {
            // Assigning the mask alone leaves the checkboxes unchanged, so they are repainted
            // straight after.
            m_weekDayStates = a_weekDayState;
            updateTimeProgramControls();
        }

        //======================================================================
        private void updateSelectedTimeProgramControlsList()
        {
            // The list is rebuilt from scratch by walking m_timeProgramControlsList, so the
            // selection ends up in Monday-first order whatever order the days were clicked in.
            m_selectedTimeProgramControlsList.Clear();
            foreach (CTimeProgramControl timeProgramControl in m_timeProgramControlsList)
            {
                if (timeProgramControl.m_ctrlCheckBox.IsChecked.GetValueOrDefault())
                {
                    m_selectedTimeProgramControlsList.Add(timeProgramControl);
                }
            }
        }

        //======================================================================
        private void updateTimeProgramControls()
        {
            // Control n is driven by bit n-1, so control 1 follows Monday and control 7 follows
            // Sunday.
            m_ctrlTimeProgramControl1.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Monday);
            m_ctrlTimeProgramControl2.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Tuesday);
            m_ctrlTimeProgramControl3.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Wednesday);
            m_ctrlTimeProgramControl4.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Thursday);
            m_ctrlTimeProgramControl5.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Friday);
            m_ctrlTimeProgramControl6.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Saturday);
            m_ctrlTimeProgramControl7.m_ctrlCheckBox.IsChecked = isWeekDayStateSet(WeekDayStates.Sunday);
        }

        //======================================================================
        private void updateWeekDayStates(WeekDayStates a_weekDayState, bool? a_bIsChecked)
        {
            // A null or false flag clears the given bits and true sets them; for example, a mask
            // of 31 with MondayToSunday becomes 31 & ~127 = 0 when false and 31 | 127 = 127 when
            // true.
            m_weekDayStates = a_bIsChecked.GetValueOrDefault() ? (m_weekDayStates | a_weekDayState) : (m_weekDayStates & ~a_weekDayState);

            updateTimeProgramControls();
        }
        #region data

        private List<CTimeProgramControl> m_timeProgramControlsList;
        /// <summary>
        /// Only the quick-select and reset buttons change this mask; single checkbox clicks do not,
        /// so it can differ from what the checkboxes show.
        /// </summary>
        private WeekDayStates m_weekDayStates;
        private string m_defaultValue;

        #endregion // data

        /// <summary>
        /// The selection holds the checked controls and is the target for bit field propagation,
        /// highlight mirroring and the default value button.
        /// </summary>
        private List<CTimeProgramControl> m_selectedTimeProgramControlsList = new List<CTimeProgramControl>(7);
    }
}
