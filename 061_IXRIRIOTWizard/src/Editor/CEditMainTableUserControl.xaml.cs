namespace IXRIRIO.TWizard.Editor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using IXRIRIO.TWizard.DataModel;

    /// <summary>
    /// Defines the interaction logic for CEditMainTableUserControl.xaml.
    /// </summary>
    public partial class CEditMainTableUserControl : UserControl
    {
        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="CEditMainTableUserControl"/> class.
        /// </summary>
        public CEditMainTableUserControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region public

        /// <summary>
        /// Inits the a_main table.
        /// </summary>
        /// <param name="a_mainTable">A_main table.</param>
        internal void init(CMainTable a_mainTable)
        {
            // The list view binds to the main table, and the page table view filters its items
            // from there.
            this.m_ctrlMainListView.DataContext = a_mainTable;
        }
        #endregion

        #region private

        /// <summary>
        /// Filter for the page table view: only CPageTable items are shown.
        /// </summary>
        private void pageTables_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is CPageTable;
        }
        #endregion
    }
}
