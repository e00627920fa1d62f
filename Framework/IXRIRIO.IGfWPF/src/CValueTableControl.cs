using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The points of graphs as a table, one row for each point index (see CValueTableRow). The rows
    /// are made again by refreshRows and each time the table becomes visible; refreshRowsEvent is
    /// raised before, so that the owner can bring the graphs' formats up to date.
    /// </summary>
    public partial class CValueTableControl : UserControl
    {
        private readonly DataGrid m_dataGrid = new DataGrid()
        {
            AutoGenerateColumns = false,
            IsReadOnly = true,
            CanUserSortColumns = false,
            EnableRowVirtualization = true
        };
        private IList<IValueTableGraph> m_graphs = new List<IValueTableGraph>();
        private string m_strLanguage;

        public CValueTableControl()
        {
            Content = m_dataGrid;
            IsVisibleChanged += (s, e) => { if (IsVisible) refresh(); };
        }

        public event EventHandler refreshRowsEvent;

        public void refreshRows(IList<IValueTableGraph> a_graphs)
        {
            m_graphs = a_graphs;
            refresh();
        }

        public void setLanguage(string a_strLanguage)
        {
            m_strLanguage = a_strLanguage;
            refresh();
        }

        private void refresh()
        {
            refreshRowsEvent?.Invoke(this, EventArgs.Empty);
            m_dataGrid.Columns.Clear();
            m_dataGrid.Columns.Add(new DataGridTextColumn() { Header = CIGfLanguages.getString("strXValue", m_strLanguage), Binding = new Binding("[0]") });
            int nRowCount = 0;
            for (int i = 0; i < m_graphs.Count; i++)
            {
                m_dataGrid.Columns.Add(new DataGridTextColumn() { Header = m_graphs[i].graphName, Binding = new Binding("[" + (i + 1) + "]") });
                nRowCount = Math.Max(nRowCount, m_graphs[i].pointCount);
            }
            List<CValueTableRow> rows = new List<CValueTableRow>(nRowCount);
            for (int i = 0; i < nRowCount; i++)
            {
                rows.Add(new CValueTableRow(m_graphs, i));
            }
            m_dataGrid.ItemsSource = rows;
        }
    }
}
