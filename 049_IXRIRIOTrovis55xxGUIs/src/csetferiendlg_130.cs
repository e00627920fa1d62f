/*
 * Edits a day/month range and four on/off flags in a modal dialog. The caller fills the public
 * fields, and Window_Loaded copies them into translated controls. The flags are packed as bits 1,
 * 2, 4 and 8 of m_memByte. Choosing a month rebuilds the day box's min/max validation rule from
 * that month's length. OK walks the logical tree for validation errors, packs the check box state
 * back into m_memByte and sets DialogResult true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IXRIRIO.Trovis55xxGUIs;

/// <summary>
/// CSetFerienDlg_130レイアウトロジック
/// </summary>
public partial class CSetFerienDlg_130 : Window
{
	/// <summary>
	/// Any value other than 5579 forces the third flag off at load and disables its check box.
	/// </summary>
	public int m_iReglerID;
	/// <summary>
	/// Bit 1 is RK1, bit 2 is RK2, bit 4 is RK3 and bit 8 is TW (m_bWW); the default 15 sets all
	/// four.
	/// </summary>
	public byte m_memByte;
	/// <summary>
	/// Month fields are zero-based combo indexes, and -1 means no month is selected; GetMaxDay is
	/// called with index + 1.
	/// </summary>
	public int m_month1;
	public int m_month2;
	public int m_day1;
	public int m_day2;
	private int maxDay1;
	private int maxDay2;
	/// <summary>
	/// RK1
	/// </summary>
	public bool m_bRK1;
	/// <summary>
	/// RK2
	/// </summary>
	public bool m_bRK2;
	/// <summary>
	/// RK3
	/// </summary>
	public bool m_bRK3;
	/// <summary>
	/// TW
	/// </summary>
	public bool m_bWW;
	/// <summary>
	/// Mirrors cbEmpty; while true, every range and flag control is disabled.
	/// </summary>
	public bool m_empty;
	public int M_Day1
	{
		get
		{
			return m_day1;
		}
		set
		{
			m_day1 = value;
		}
	}
	public int M_Day2
	{
		get
		{
			return m_day2;
		}
		set
		{
			m_day2 = value;
		}
	}
	/// <summary>
	/// Computed from the current from-month rather than the stored field, e.g. m_month1 = 3 gives
	/// April and 30; with no month selected it gives 31.
	/// </summary>
	public int MaxDay1
	{
		get
		{
			return this.GetMaxDay(m_month1 + 1);
		}
		set
		{
			maxDay1 = value;
		}
	}
	public int MaxDay2
	{
		get
		{
			return this.GetMaxDay(m_month2 + 1);
		}
		set
		{
			maxDay2 = value;
		}
	}
	public int M_Month1
	{
		get
		{
			return m_month1;
		}
		set
		{
			m_month1 = value;
		}
	}
	public int M_Month2
	{
		get
		{
			return m_month2;
		}
		set
		{
			m_month2 = value;
		}
	}

	public CSetFerienDlg_130()
	{
		// In design mode the main window lookup is skipped.
		if (!DesignerProperties.GetIsInDesignMode(this))
		{
			Icon = Application.Current.MainWindow.Icon;
			Owner = Application.Current.MainWindow;
		}
		m_memByte = 15;
		m_month1 = -1;
		m_month2 = -1;
		m_day1 = 0;
		m_day2 = 0;
		m_bRK1 = false;
		m_bRK2 = false;
		m_bRK3 = false;
		m_bWW = false;
		m_iReglerID = 5579;
		this.InitializeComponent();
		// Makes the dialog itself the binding source for the M_Day/M_Month/MaxDay properties.
		this.DataContext = this;
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		string cStr = string.Empty;
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TITLE", ref cStr))
		{
			Title = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_1", ref cStr))
		{
			label_name.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_2", ref cStr))
		{
			textBox1.Text = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_3", ref cStr))
		{
			label_from.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_4", ref cStr))
		{
			label_to.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_5", ref cStr))
		{
			groupBox1.Header = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_6", ref cStr))
		{
			checkBox_RK1.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_7", ref cStr))
		{
			checkBox_RK2.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_8", ref cStr))
		{
			checkBox_RK3.Content = cStr;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_SETFERIEN_TXT_9", ref cStr))
		{
			checkBox_TW.Content = cStr;
		}
		cCancelButton1.translate();
		cOKButton1.translate();
		// b takes the values 1, 2, 4 and 8, and the shift to 16 ends the loop; e.g. m_memByte 5
		// checks RK1 and RK3 only.
		for (byte b = 1; b < 15; b <<= 1)
		{
			switch (b)
			{
			case 3:
				continue;
			case 1:
				m_bRK1 = (((m_memByte & b) == 0) ? (m_bRK1 = false) : (m_bRK1 = true));
				checkBox_RK1.IsChecked = m_bRK1;
				break;
			case 2:
				m_bRK2 = (((m_memByte & b) == 0) ? (m_bRK2 = false) : (m_bRK2 = true));
				checkBox_RK2.IsChecked = m_bRK2;
				break;
			case 4:
				m_bRK3 = (((m_memByte & b) == 0) ? (m_bRK3 = false) : (m_bRK3 = true));
				if (m_iReglerID == 5579)
				{
					checkBox_RK3.IsChecked = m_bRK3;
					break;
				}
				m_bRK3 = false;
				checkBox_RK3.IsChecked = m_bRK3;
				checkBox_RK3.IsEnabled = false;
				break;
			case 8:
				m_bWW = (((m_memByte & b) == 0) ? (m_bWW = false) : (m_bWW = true));
				checkBox_TW.IsChecked = m_bWW;
				break;
			}
		}
		int num = 0;
		if (cEnumComboBox_from != null)
		{
			cEnumComboBox_from.Items.Clear();
			while (num < 12)
			{
				// Builds the keys STR_MONTH_01 to STR_MONTH_12; a key with no translation is
				// skipped, which shifts later months to lower indexes.
				string text = $"STR_MONTH_{++num:d2}";
				if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString(text, ref cStr))
				{
					cEnumComboBox_from.Items.Add(cStr);
				}
			}
			// Selecting an index different from the current one raises SelectionChanged, which
			// installs the day rule for that month.
			cEnumComboBox_from.SelectedIndex = m_month1;
		}
		if (cEnumComboBox_to != null)
		{
			cEnumComboBox_to.Items.Clear();
			num = 0;
			while (num < 12)
			{
				string text = $"STR_MONTH_{++num:d2}";
				if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString(text, ref cStr))
				{
					cEnumComboBox_to.Items.Add(cStr);
				}
			}
			cEnumComboBox_to.SelectedIndex = m_month2;
		}
		textBox_from.Text = m_day1.ToString();
		textBox_to.Text = m_day2.ToString();
	}
	/// <summary>
	/// A month outside 1..12 gives 31; otherwise the current year is used, so February yields 28 or
	/// 29 depending on the year the dialog runs in.
	/// </summary>
	private int GetMaxDay(int month)
	{
		if (month < 1 || month > 12)
		{
			return 31;
		}
		return DateTime.DaysInMonth(DateTime.Now.Year, month);
	}

	/// <summary>
	/// Returns early, leaving the dialog open, when any control has a validation error; IsValid has
	/// already focused it.
	/// </summary>
	private void cOKButton1_Click(object sender, RoutedEventArgs e)
	{
		if (!this.IsValid(this))
		{
			return;
		}
		for (byte b = 1; b < 15; b <<= 1)
		{
			switch (b)
			{
			case 3:
				continue;
			case 1:
				// Clearing uses AND with the complement, e.g. 15 with RK1 off gives 14; setting
				// uses OR, so all four flags on gives 15.
				m_memByte = ((!m_bRK1) ? (m_memByte &= (byte)(~b)) : (m_memByte |= b));
				break;
			case 2:
				m_memByte = ((!m_bRK2) ? (m_memByte &= (byte)(~b)) : (m_memByte |= b));
				break;
			case 4:
				m_memByte = ((!m_bRK3) ? (m_memByte &= (byte)(~b)) : (m_memByte |= b));
				break;
			case 8:
				m_memByte = ((!m_bWW) ? (m_memByte &= (byte)(~b)) : (m_memByte |= b));
				break;
			}
		}
		base.DialogResult = true;
	}
	private void cCancelButton1_Click(object sender, RoutedEventArgs e)
	{
		// Sets false only when no result has been set yet.
		if (!base.DialogResult.HasValue)
		{
			base.DialogResult = false;
		}
	}

	private void checkBox_RK1_Click(object sender, RoutedEventArgs e)
	{
		// Keeps the flag field in step with the box so OK packs what is currently shown.
		m_bRK1 = checkBox_RK1.IsChecked.Value;
	}

	private void checkBox_RK2_Click(object sender, RoutedEventArgs e)
	{
		m_bRK2 = checkBox_RK2.IsChecked.Value;
	}

	private void checkBox_RK3_Click(object sender, RoutedEventArgs e)
	{
		m_bRK3 = checkBox_RK3.IsChecked.Value;
	}

	private void checkBox_TW_Click(object sender, RoutedEventArgs e)
	{
		m_bWW = checkBox_TW.IsChecked.Value;
	}

	private void cEnumComboBox_from_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		m_month1 = cEnumComboBox_from.SelectedIndex;
		this.M_Month1 = m_month1;
		// The old rule is removed first so only one min/max rule applies. UpdateSource re-runs
		// validation, so a day of 31 is flagged at once when the month changes to April.
		BindingOperations.GetBinding(textBox_from, TextBox.TextProperty).ValidationRules.Clear();
		MinMaxValidationRule minMaxValidationRule = new MinMaxValidationRule();
		minMaxValidationRule.MinValue = 1.0;
		minMaxValidationRule.MaxValue = GetMaxDay(m_month1 + 1);
		BindingOperations.GetBinding(textBox_from, TextBox.TextProperty).ValidationRules.Add(minMaxValidationRule);
		textBox_from.GetBindingExpression(TextBox.TextProperty).UpdateSource();
	}

	private void cEnumComboBox_to_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		m_month2 = cEnumComboBox_to.SelectedIndex;
		this.M_Month2 = m_month2;
		BindingOperations.GetBinding(textBox_to, TextBox.TextProperty).ValidationRules.Clear();
		MinMaxValidationRule minMaxValidationRule = new MinMaxValidationRule();
		minMaxValidationRule.MinValue = 1.0;
		minMaxValidationRule.MaxValue = GetMaxDay(m_month2 + 1);
		BindingOperations.GetBinding(textBox_to, TextBox.TextProperty).ValidationRules.Add(minMaxValidationRule);
		textBox_to.GetBindingExpression(TextBox.TextProperty).UpdateSource();
	}

	private void textBox_from_TextChanged(object sender, TextChangedEventArgs e)
	{
		// Pushes every edit to the source so validation errors appear immediately and IsValid sees
		// them.
		textBox_from.GetBindingExpression(TextBox.TextProperty).UpdateSource();
	}

	private void textBox_to_TextChanged(object sender, TextChangedEventArgs e)
	{
		textBox_to.GetBindingExpression(TextBox.TextProperty).UpdateSource();
	}

	/// <summary>
	/// Walks depth-first through logical children that are DependencyObjects. It stops at the first
	/// node with a validation error, giving it keyboard focus if it is an input element. It returns
	/// true only if no node in the tree has an error.
	/// </summary>
	private bool IsValid(DependencyObject node)
	{
		if (node != null && Validation.GetHasError(node))
		{
			if (node is IInputElement)
			{
				Keyboard.Focus((IInputElement)node);
			}
			return false;
		}
		foreach (object child in LogicalTreeHelper.GetChildren(node))
		{
			if (child is DependencyObject && !IsValid((DependencyObject)child))
			{
				return false;
			}
		}
		return true;
	}
	private void cOKButton1_Clicking(object sender, CancelEventArgs e)
	{
		if (!this.IsValid(this))
		{
			// Cancels the click and clears DialogResult so the dialog stays open.
			e.Cancel = true;
			base.DialogResult = null;
		}
	}
	private void textBox_from_GotFocus(object sender, RoutedEventArgs e)
	{
		// Rebuilds the rule from the current from-month on focus, without revalidating the text.
		BindingOperations.GetBinding(textBox_from, TextBox.TextProperty).ValidationRules.Clear();
		MinMaxValidationRule minMaxValidationRule = new MinMaxValidationRule();
		minMaxValidationRule.MinValue = 1.0;
		minMaxValidationRule.MaxValue = GetMaxDay(m_month1 + 1);
		BindingOperations.GetBinding(textBox_from, TextBox.TextProperty).ValidationRules.Add(minMaxValidationRule);
	}

	private void cbEmpty_Click(object sender, RoutedEventArgs e)
	{
		// When checked, disables every range and flag control; unchecking re-enables all of them,
		// including RK3 even where loading disabled it.
		if (cbEmpty.IsChecked.Value)
		{
			m_empty = true;
			textBox_from.IsEnabled = false;
			cEnumComboBox_from.IsEnabled = false;
			textBox_to.IsEnabled = false;
			cEnumComboBox_to.IsEnabled = false;
			checkBox_RK1.IsEnabled = false;
			checkBox_RK2.IsEnabled = false;
			checkBox_RK3.IsEnabled = false;
			checkBox_TW.IsEnabled = false;
			return;
		}
		m_empty = false;
		textBox_from.IsEnabled = true;
		cEnumComboBox_from.IsEnabled = true;
		textBox_to.IsEnabled = true;
		cEnumComboBox_to.IsEnabled = true;
		checkBox_RK1.IsEnabled = true;
		checkBox_RK2.IsEnabled = true;
		checkBox_RK3.IsEnabled = true;
		checkBox_TW.IsEnabled = true;
	}
}
