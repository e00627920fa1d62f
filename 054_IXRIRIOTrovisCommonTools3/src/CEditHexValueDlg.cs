/*
 * Modal WPF window for editing an unsigned 32-bit value as hexadecimal text. hexValue and
 * parameterName are dependency properties that the window binds to itself through DataContext, and
 * places pushes one digit width into both the converter and the validation rule. Keystrokes are
 * filtered before they reach the text box, and every text change re-runs the binding's first
 * validation rule.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisCommonTools3
{
	public partial class CEditHexValueDlg : Window
	{
		public static DependencyProperty hexValueProperty		= DependencyProperty.Register("hexValue", typeof(UInt32), typeof(CEditHexValueDlg), new FrameworkPropertyMetadata());
		public static DependencyProperty parameterNameProperty	= DependencyProperty.Register("parameterName", typeof(String), typeof(CEditHexValueDlg), new FrameworkPropertyMetadata(""));
		private bool m_bFirstChange = true;

		public CEditHexValueDlg()
		{
			InitializeComponent();
			// Reads the main window's icon, so an application main window must exist before
			// construction.
			Icon = Application.Current.MainWindow.Icon;
			CStaticLanguage.rm.translateControl(this);
			DataContext = this;
		}

		public UInt32 hexValue
		{
			get { return (UInt32)GetValue(hexValueProperty); }
			set { SetValue(hexValueProperty, value); }
		}

		public Int32 places
		{
			get { return m_hexConverter.places; }
			set
			{
				// The converter and the validation rule get the same width, so the displayed text
				// and the accepted text agree.
				m_hexConverter.places		= value;
				m_hexValiationRule.places	= value;
			}
		}

		public String parameterName
		{
			get { return (String)GetValue(parameterNameProperty); }
			set { SetValue(parameterNameProperty, value); }
		}

		private void m_ctrlValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (e.Handled)
				return;
			for (int i = 0; i < e.Text.Length; ++i)
			{
				// Input holding anything other than hex digits or 'x' is rejected whole;
				// Char.IsDigit also admits non-ASCII digits.
				if (e.Text[i] == 'x' || e.Text[i] == 'a' || e.Text[i] == 'b' || e.Text[i] == 'c' || e.Text[i] == 'd' || e.Text[i] == 'e' || e.Text[i] == 'f'||e.Text[i] == 'A' || e.Text[i] == 'B' || e.Text[i] == 'C' || e.Text[i] == 'D' || e.Text[i] == 'E' || e.Text[i] == 'F' || Char.IsDigit(e.Text[i]))
					continue;
				e.Handled = true;
				break;
			}
		}

		private void m_ctrlValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The first change comes from the initially bound value; focusing it and selecting all
			// lets the first keystroke replace it.
			if (m_bFirstChange)
			{
				m_bFirstChange = false;
				m_ctrlValueTextBox.Focus();
				m_ctrlValueTextBox.SelectAll();
			}
			BindingExpression bindingExpression = this.m_ctrlValueTextBox.GetBindingExpression(TextBox.TextProperty);
			// Validation runs on the raw text with a null culture at every change, not only when
			// the binding updates its source.
			ValidationResult result = bindingExpression.ParentBinding.ValidationRules[0].Validate(m_ctrlValueTextBox.Text, null);
			if (!result.IsValid)
				Validation.MarkInvalid(bindingExpression, new ValidationError(bindingExpression.ParentBinding.ValidationRules[0], bindingExpression));
			else
				Validation.ClearInvalid(bindingExpression);
		}
	}
}
