/*
 * Shows a name and a time for editing in a dialog owned by the main window. The caller sets
 * m_strName and m_strTime before showing it. Window_Loaded puts them into the controls. On OK,
 * m_strTime is read back from the spin control and DialogResult becomes true, so the caller reads
 * m_strTime only after a true result.
 */
using System;
using System.Windows;

namespace IXRIRIO.Trovis55xxGUIs;

/// <summary>
/// CSetTimeDlgレイアウトロジック
/// </summary>
public partial class CSetTimeDlg : Window
{
	public string m_strName;
	public string m_strTime;

	public CSetTimeDlg()
	{
		// Takes the icon and owner from Application.Current.MainWindow, so a main window must
		// already exist when the dialog is constructed.
		base.Icon = Application.Current.MainWindow.Icon;
		base.Owner = Application.Current.MainWindow;
		this.InitializeComponent();
	}

	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		string val = string.Empty;
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TITLE", ref val))
		{
			Title = val;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_1", ref val))
		{
			label_name.Content = val;
		}
		if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_2", ref val))
		{
			label_value.Content = val;
		}
		cCancelButton1.translate();
		cOKButton1.translate();
		textBox_name.Text = m_strName;
		// The time string goes to the spin control before Value is set to 15.
		cSpinCtrl1.m_strTime = m_strTime;
		cSpinCtrl1.Value = new Decimal(15.0);
	}

	private void cOKButton1_Click(object sender, RoutedEventArgs e)
	{
		m_strTime = cSpinCtrl1.m_strTime;
		DialogResult = true;
	}
	private void cCancelButton1_Click(object sender, RoutedEventArgs e)
	{
		DialogResult = false;
	}
}
