/*
 * Dialog for choosing a day and month. Months 1 to 12 fill the month list, and the day list is
 * rebuilt whenever the month changes, keeping the chosen day where it still exists. The OK handler
 * copies both choices, as 1-based numbers, into selectedDay and selectedMonth.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TrovisE71Functions;

public partial class CSummerOperationDialog : Window
{
    /// <summary>
    /// Days per month, keyed by month number, with February at 28. A month outside 1 to 12 makes
    /// the indexer throw KeyNotFoundException.
    /// </summary>
    private readonly SortedList<int, int> m_monthList = new()
    {
        {
            1,
            31
        },
        {
            2,
            28
        },
        {
            3,
            31
        },
        {
            4,
            30
        },
        {
            5,
            31
        },
        {
            6,
            30
        },
        {
            7,
            31
        },
        {
            8,
            31
        },
        {
            9,
            30
        },
        {
            10,
            31
        },
        {
            11,
            30
        },
        {
            12,
            31
        }
    };

    public int selectedDay { get; private set; }

    public int selectedMonth { get; private set; }

    public CSummerOperationDialog(string a_strParameterName, int a_nDay, int a_nMonth)
    {
        InitializeComponent();
        m_ctrlNameTextBox.Text = a_strParameterName;
        m_ctrlMonthComboBox.ItemsSource = (global::System.Collections.IEnumerable)m_monthList.Keys;
        // Combo indexes are zero-based, so month 3 selects index 2; the day index below follows
        // the same rule.
        m_ctrlMonthComboBox.SelectedIndex = a_nMonth - 1;
        initDayComboBox(a_nMonth);
        m_ctrlDayComboBox.SelectedIndex = a_nDay - 1;
        CTrovisE71LanguageManager.ressourceManager.translateObject((object)this);
    }

    private void initDayComboBox(int a_nMonth)
    {
        int selectedIndex = m_ctrlDayComboBox.SelectedIndex;
        m_ctrlDayComboBox.Items.Clear();
        int daysInMonth = m_monthList[a_nMonth];
        for (int index = 1; index <= daysInMonth; ++index)
            m_ctrlDayComboBox.Items.Add((object)index);
        // Keeps the previous day index unless the new month is shorter. For example, day 31 (index
        // 30) moving to April (30 days) becomes index 29, which is day 30. An index of -1 stays
        // -1.
        m_ctrlDayComboBox.SelectedIndex = daysInMonth > selectedIndex ? selectedIndex : daysInMonth - 1;
    }

    private void COKButton_Clicking(object a_sender, CancelEventArgs a_cancelEventArgs)
    {
        // Both properties stay 0 until this handler runs, and it never cancels the click.
        selectedDay = m_ctrlDayComboBox.SelectedIndex + 1;
        selectedMonth = m_ctrlMonthComboBox.SelectedIndex + 1;
    }

    private void m_ctrlMonthComboBox_SelectionChanged(
        object a_sender,
        SelectionChangedEventArgs a_selectionChangedEventArgs)
    {
        initDayComboBox(m_ctrlMonthComboBox.SelectedIndex + 1);
    }
}
