/*
 * Code-behind for a user control with a PopupOpen flag, a popup toggle button that flips on a left
 * mouse press over the formatted value, and text box edits that reach their binding source only
 * after a debounce step. Edits pass from TextChangedDelayed to DoTextChangedDelayed, then to
 * Debouncer.DelayProcessing, and finally to UpdateSource on the TextBox's Text binding.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using IXRIRIO.CoreObjects;
using System.Linq.Expressions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep
{
    public partial class CCheckParameterValueView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool m_bPopupOpen;
        public bool PopupOpen
        {
            get
            {
                return m_bPopupOpen;
            }
            set
            {
                // The event is raised on every set, even when the new value equals the old one.
                m_bPopupOpen = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PopupOpen"));
                }
            }
        }
        #region Switching off/on

            public CCheckParameterValueView()
            {
            InitializeComponent();
            }

        private async Task DoTextChangedDelayed(object a_Sender)
        {
            // The sender must be a TextBox whose Text is bound; the cast fails for any other
            // sender.
            TextBox oSender = (TextBox)a_Sender;
            string sResult = null;

            await Debouncer.DelayProcessing(oSender.Text,
                result => sResult = result, 500);

            // sResult stays null unless the Debouncer's callback assigns a non-null result, and
            // only then is the source updated from the box's current text.
            if (sResult != null)
            {
                oSender.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private async void TextChangedDelayed(object a_Sender, TextChangedEventArgs a_TextChangedEventArgs)
        {
            // Events that an earlier handler already marked as handled skip the debounce entirely.
            if (a_TextChangedEventArgs.Handled)
            {
                return;
            }

            await DoTextChangedDelayed(a_Sender);

            a_TextChangedEventArgs.Handled = true;
        }

        private void FormattedValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_ctrlPopupToggleButton.IsChecked = !m_ctrlPopupToggleButton.IsChecked;
            }
        }

        #endregion Switching off/on

    }

}
