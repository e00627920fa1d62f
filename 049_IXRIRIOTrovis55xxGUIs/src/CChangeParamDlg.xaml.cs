/*
 * Edits one integer parameter within the range m_nStart..m_nEnd. The caller sets m_strName,
 * m_nValue, m_nStart and m_nEnd before showing the dialog. Window_Loaded clamps the value and
 * replaces the text box's binding validation with a MinMaxValidationRule for that range. It then
 * fills the text boxes and the spin control. The spin control and the text box mirror each other.
 * OK only closes when IsValid finds no validation error, and the typed text is left in m_strValue.
 */
namespace IXRIRIO.Trovis55xxGUIs
{
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.Trovis55xx;
    using IXRIRIO.Trovis55xxCtls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CChangeParamDlg.xaml
    /// </summary>
    public partial class CChangeParamDlg : Window
    {
        public string m_strValue = string.Empty;
        public string m_strName = string.Empty;
        public string m_strRange = string.Empty;
        /// <summary>
        /// These wrap m_nValue and m_strValue so XAML bindings can reach them through DataContext =
        /// this.
        /// </summary>
        public int M_nValue
        {
            get
            { return m_nValue; }
            set
            { m_nValue = value; }
        }
        public string M_strValue
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }


        /// <summary>
        /// Window_Loaded clamps m_nValue into [m_nStart, m_nEnd]. For example, start 0, end 100 and
        /// value 150 gives 100. End is checked first, so if start &gt; end the value ends at start.
        /// </summary>
        public int m_nValue = 0;
        public int m_nStart = 0;
        public int m_nEnd = 0;

        public CChangeParamDlg()
        {
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();

            // give the dialog access to its own properties
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strMsg = string.Empty; ;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TITLE", ref strMsg))
            { this.Title = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_1", ref strMsg))
            { this.label_name.Content = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_2", ref strMsg))
            { label_value.Content = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_3", ref strMsg))
            { label_range.Content = strMsg; }

            cCancelButton1.translate();
            cOKButton1.translate();

            if (m_nValue > m_nEnd)
            { m_nValue = m_nEnd; }
            if (m_nValue < m_nStart)
            { m_nValue = m_nStart; }

            // set a new validation rule because of different max min values
           System.Windows.Data.BindingOperations.GetBinding(textBox_value, TextBox.TextProperty).ValidationRules.Clear();

            MinMaxValidationRule Rule = new MinMaxValidationRule();
            Rule.MinValue = m_nStart;
            Rule.MaxValue = m_nEnd;

            System.Windows.Data.BindingOperations.GetBinding(textBox_value, TextBox.TextProperty).ValidationRules.Add(Rule);
            // Shows the range as, for example, "0..100".
            this.textBox_range.Text = string.Format("{0}..{1}", m_nStart, m_nEnd);
            this.textBox_name.Text = m_strName;

            cSpinCtrl1.start = m_nStart;
            cSpinCtrl1.end = m_nEnd;
            this.textBox_value.Text = m_nValue.ToString();
            this.cSpinCtrl1.Value.pos = m_nValue;
        }

        private void cSpinCtrl1_DeltaPosition(object sender, RoutedPropertyChangedEventArgs<CSpinCtrl.SpinData> e)
        {
            // Writing the text raises textBox_value_TextChanged. There the parsed value equals
            // pos, so the spin value is not set again. For example, pos 5 gives text "5", which
            // parses to 5, so the two do not loop.
            string str = string.Format("{0}", e.NewValue.pos);
            M_nValue = (int)e.NewValue.pos;
            this.textBox_value.Text = str;
        }

        /// <summary>
        /// Walks the logical tree depth first. It returns false at the first element whose
        /// validation reports an error, after focusing it if it accepts input. It returns true when
        /// no element has an error.
        /// </summary>
        private bool IsValid(DependencyObject node)
        {
            if (node != null && Validation.GetHasError(node))
            {
                if (node is IInputElement)
                    Keyboard.Focus(node as IInputElement);
                return false;
            }
            foreach (object subnode in LogicalTreeHelper.GetChildren(node))
            {
                if (subnode is DependencyObject)
                {
                    if (IsValid((DependencyObject)subnode) == false)
                        return false;
                }
            }
            return true;
        }
        private void textBox_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Stored before validation, so m_strValue holds the last typed text even when it
                // is invalid.
                M_strValue = textBox_value.Text;
                if (IsValid(this) == false)
                { return; }
                // Parses with the current culture. A parse failure is caught below and shown in a
                // message box.
                double val = Convert.ToDouble(textBox_value.Text);
                if (cSpinCtrl1.Value.pos != val)
                {
                    // Changes only the spin position and keeps the current delta.
                    cSpinCtrl1.SetValue(CSpinCtrl.ValueProperty, new CSpinCtrl.SpinData(val, cSpinCtrl1.Value.delta));
                }
            }
            catch (Exception E1)
            {
                MessageBox.Show(E1.Message + " : " + E1.StackTrace);
            }
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            M_strValue = textBox_value.Text;
            if (IsValid(this) == false)
            { return; }

            this.DialogResult = true;
        }

        /// <summary>
        /// On a validation error, the click is cancelled and DialogResult is set to null, which
        /// keeps the dialog open.
        /// </summary>
        private void cOKButton1_Clicking(object sender, System.ComponentModel.CancelEventArgs e)
        {
            M_strValue = textBox_value.Text;
            if (IsValid(this) == false)
            {
                e.Cancel = true;
                DialogResult = null;
                return;
            }
        }

        private void textBox_unit_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
