/*
 * Modal WPF window for editing an IPv4 address or network mask. Its three dependency properties
 * bind through DataContext set to the window itself. Keystrokes are limited to digits and dots,
 * and each text change re-runs the binding's first validation rule, so errors show while the user
 * types.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisCommonTools3
{
	public partial class CEditIPv4AddressDlg : Window
	{
		public static DependencyProperty ipAddressProperty		= DependencyProperty.Register("ipAddress", typeof(IPAddress), typeof(CEditIPv4AddressDlg), new FrameworkPropertyMetadata(new IPAddress(0)));
		public static DependencyProperty isNetworkMaskProperty	= DependencyProperty.Register("isNetworkMask", typeof(Boolean), typeof(CEditIPv4AddressDlg), new FrameworkPropertyMetadata(false));
		public static DependencyProperty parameterNameProperty	= DependencyProperty.Register("parameterName", typeof(String), typeof(CEditIPv4AddressDlg), new FrameworkPropertyMetadata(""));
		private bool m_bFirstChange = true;

		public CEditIPv4AddressDlg()
		{
			InitializeComponent();
			// Reads the main window's icon, so an application main window must exist before
			// construction.
			Icon = Application.Current.MainWindow.Icon;
			CStaticLanguage.rm.translateControl(this);
			DataContext = this;
		}

		public IPAddress ipAddress
		{
			get { return (IPAddress)GetValue(ipAddressProperty); }
			set { SetValue(ipAddressProperty, value); }
		}

		public Boolean isNetworkMask
		{
			get { return (Boolean)GetValue(isNetworkMaskProperty); }
			set { SetValue(isNetworkMaskProperty, value); }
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
				// Text holding any character other than a digit or '.' is dropped as a whole.
				if (e.Text[i] == '.' || Char.IsDigit(e.Text[i]))
					continue;
				e.Handled = true;
				break;
			}
		}

		private void m_ctrlValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Selecting the initially bound address on the first change lets typing replace it.
			if (m_bFirstChange)
			{
				m_bFirstChange = false;
				m_ctrlValueTextBox.Focus();
				m_ctrlValueTextBox.SelectAll();
			}
			BindingExpression bindingExpression = this.m_ctrlValueTextBox.GetBindingExpression(TextBox.TextProperty);
			// The error state follows the first rule's verdict on the current text, whenever the
			// binding commits.
			ValidationResult result = bindingExpression.ParentBinding.ValidationRules[0].Validate(m_ctrlValueTextBox.Text, null);
			if (!result.IsValid)
				Validation.MarkInvalid(bindingExpression, new ValidationError(bindingExpression.ParentBinding.ValidationRules[0], bindingExpression));
			else
				Validation.ClearInvalid(bindingExpression);
		}
	}
}
