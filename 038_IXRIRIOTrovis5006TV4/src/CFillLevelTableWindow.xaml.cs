/*
 * A WPF window that fills a table of container fill levels and can save it as a
 * semicolon-separated text file. Each of three loaders clears the bound collection and passes rows
 * to addItem. addItem works out filling capacity, differential pressure and output current from
 * the CContainer and CMedium given to the constructor. Loading runs at Window_Loaded with the
 * volume-from-height table, and the buttons switch tables. The static volumeMediumRef is shared
 * with the number converter that formats values for display.
 */
using System.Collections.ObjectModel;
using System.Windows;
using IXRIRIO.TrovisView4Logic;
using System.IO;
using Microsoft.Win32;

namespace IXRIRIO.Trovis5006_TV4 {

    public class CFillLevelDataRow
    { 
        public string itemID { get; set; }
        public double height { get; set; }
        public double capacity { get; set; }
        public double fillingCapacity { get; set; }
        public double dp100 { get; set; }
        public double current { get; set; }
    }
    
    public partial class CFillLevelTableWindow : Window
    {
        /// <summary>
        /// The metadata default is a single collection instance, so every window that never assigns
        /// this property adds to and clears that same collection.
        /// </summary>
        public static DependencyProperty fillLevelDataListProperty = DependencyProperty.Register("fillLevelDataList", typeof(ObservableCollection<CFillLevelDataRow>), typeof(IXRIRIO.Trovis5006_TV4.CFillLevelTableWindow), new FrameworkPropertyMetadata(new ObservableCollection<CFillLevelDataRow>()));

        public ObservableCollection<CFillLevelDataRow> fillLevelDataList
        {
            get { return (ObservableCollection<CFillLevelDataRow>)GetValue(fillLevelDataListProperty); }
            set { SetValue(fillLevelDataListProperty, value); }
        }

        private CContainer m_container;
        private CMedium m_medium;
        /// <summary>
        /// Set to 0 in the constructor, so the shell term in addItem adds nothing unless this
        /// property is changed, for example through a binding.
        /// </summary>
        public double containerHs { get; set; } // bottom shell thickness
        /// <summary>
        /// Static, so it is shared by every window, and CFormatFillingLevelNumberConverter reads it
        /// to choose how many decimals to show.
        /// </summary>
        public static double volumeMediumRef {  get; set; }
        private double referenceHeight { get; set; }

        internal CFillLevelTableWindow(CContainer a_container, CMedium a_medium, double a_fReferenceHeight)
        {
            InitializeComponent();

            // Reuses the main window's icon, so an application main window must already exist.
            Icon = Application.Current.MainWindow.Icon;

            // set the language
            CStaticLanguage.rm.translateControl(this);

            // Bindings in the XAML resolve against this window, which is how the grid reaches
            // fillLevelDataList.
            DataContext = this;
            
            m_container = a_container;
            m_medium = a_medium;
            containerHs = 0;
            referenceHeight = a_fReferenceHeight;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The gas unit of the medium is added to the column header, and the first table shown
            // is the one built from the container lines.
            m_ctrlDataTableFillingCapacityGridViewColumnHeader.Content = CStaticLanguage.rm.getString("strDataTableFillingCapacityGridViewColumnHeader") + " [" + m_medium.gasUnit + "]";
            
            loadVolumeFromHeight();
        }

        private void addItem(string a_strID, double a_fHeight, double a_fVolume, double a_fMediumMF) {
            
            CFillLevelDataRow row = new CFillLevelDataRow();
            row = new CFillLevelDataRow();
            row.itemID = a_strID;
            row.height = a_fHeight;
            row.capacity = a_fVolume;
            // Volume times SFactor cubed times the medium factor. With volume 2, SFactor 1 and
            // factor 0.5 this gives 1.
            double rFillingCapacity = a_fVolume * m_medium.getSFactor()*m_medium.getSFactor()*m_medium.getSFactor() * a_fMediumMF;
            row.fillingCapacity = rFillingCapacity;
            // The pressure at the given height comes from GetDP, plus the shell thickness times
            // the liquid/gas density difference, times 9.80665 and SFactor, divided by 100.
            row.dp100 = m_medium.GetDP(a_fHeight, m_container.GetH()) + containerHs * (m_medium.RRho_FL - m_medium.RRho_GL) * 9.80665 * m_medium.getSFactor() / 100; // + container bottom shell thickness
            
            double filling = m_container.GetFilling(referenceHeight);
            double fTotalCapacity = m_container.IsMCN() ? m_container.Line[15, 1] : filling;
            // Maps volume 0 to 4 and the reference capacity to 20. For example, half the capacity
            // gives 0.5 * 16 + 4 = 12.
            row.current = a_fVolume / fTotalCapacity * 16.0 + 4.0;

            fillLevelDataList.Add(row);

        }

        private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Create SaveFileDialog 
            SaveFileDialog dlg = new SaveFileDialog();

            // Configure save file dialog box
            dlg.DefaultExt = ".txt";
            dlg.FileName = CStaticLanguage.rm.getString("strFillLevelTableFile");
            dlg.Filter = CStaticLanguage.rm.getString("strFillLevelTableFilters");

            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                using (StreamWriter outputFile = File.CreateText(dlg.FileName))
                {
                    string strLine;

                    // Exactly 16 rows means the line table without an extra SCN row, so the ID
                    // header is written. Any other count, such as the ten rows of the percentage
                    // tables, gets "%".
                    if (fillLevelDataList.Count == 16)
                        strLine = CStaticLanguage.rm.getString("m_ctrlDataTableIDGridViewColumnHeader.Content.Text");
                    else
                        strLine = "%";

                    strLine = strLine + ";" + CStaticLanguage.rm.getString("m_ctrlDataTableHeightGridViewColumnHeader.Content.Text");
                    strLine = strLine + ";" + CStaticLanguage.rm.getString("m_ctrlDataTableCapacityGridViewColumnHeader.Content.Text");
                    strLine = strLine + ";" + CStaticLanguage.rm.getString("strDataTableFillingCapacityGridViewColumnHeader") + " [" + m_medium.gasUnit + "]";
                    strLine = strLine + ";" + CStaticLanguage.rm.getString("m_ctrlDataTableDP100GridViewColumnHeader.Content.Text");
                    strLine = strLine + ";" + CStaticLanguage.rm.getString("m_ctrlDataTableCurrentGridViewColumnHeader.Content.Text");
                    outputFile.WriteLine(strLine);

                    foreach (CFillLevelDataRow tmp in fillLevelDataList)
                    {
                        strLine = tmp.itemID;
                        strLine = strLine + ";" + tmp.height.ToString("0.000");
                        strLine = strLine + ";" + tmp.capacity.ToString("0.000");
                        strLine = strLine + ";" + tmp.fillingCapacity.ToString("0.000");
                        // The pressure is written with no decimals, while the other numbers keep
                        // two or three.
                        strLine = strLine + ";" + tmp.dp100.ToString("0.");
                        strLine = strLine + ";" + tmp.current.ToString("0.00");
                        outputFile.WriteLine(strLine);
                    }
                }
            }
        }

        private void m_ctrlVolumeFromHeight_Click(object sender, RoutedEventArgs e)
        {
            // Each switch relabels the ID column to match the table it reloads.
            m_ctrlDataTableIDGridViewColumnHeader.Content = CStaticLanguage.rm.getString("m_ctrlDataTableIDGridViewColumnHeader.Content.Text");
            loadVolumeFromHeight();
        }

        private void m_ctrlPercentOfHeight_Click(object sender, RoutedEventArgs e)
        {
            m_ctrlDataTableIDGridViewColumnHeader.Content = "%(h)";
            loadPercentOfHeight();
        }

        private void m_ctrlPercentOfVolume_Click(object sender, RoutedEventArgs e)
        {
            m_ctrlDataTableIDGridViewColumnHeader.Content = "%(V)";
            loadPercentOfVolume();
        }

        private void loadPercentOfHeight()
        {
            fillLevelDataList.Clear(); // clear list

            // The medium factor is worked out once from the SFactor-cubed filling at the reference
            // height and used for every row.
            double filling = m_container.GetFilling(referenceHeight) * m_medium.getSFactor() * m_medium.getSFactor() * m_medium.getSFactor();
            double fMF = m_medium.GetMF(filling);

            for (int i= 10; i <= 100; i += 10)
            {
                string strItemID = i.ToString();
                // For example, i = 30 with a maximum height of 5.0 gives h = 1.5.
                double h = m_container.Line[15, 0] * i / 100;
                double fFillingCapacity = m_container.GetFilling(h);
                addItem(strItemID, h, fFillingCapacity, fMF);
            }
            
        }

        private void loadPercentOfVolume()
        {
            fillLevelDataList.Clear(); // clear list

            double filling = m_container.GetFilling(referenceHeight) * m_medium.getSFactor() * m_medium.getSFactor() * m_medium.getSFactor();
            double fMF = m_medium.GetMF(filling);

            for (int i = 10; i <= 100; i += 10)
            {
                string strItemID = i.ToString();
                double fFillingCapacity = m_container.Line[15, 1]*i/100;
                double h = m_container.GetFillingHeight(fFillingCapacity);
                addItem(strItemID, h, fFillingCapacity, fMF);
            }
        }

        private void loadVolumeFromHeight()
        {
            fillLevelDataList.Clear(); // clear list

            double filling = m_container.GetFilling(referenceHeight) * m_medium.getSFactor() * m_medium.getSFactor() * m_medium.getSFactor();
            double fMF = m_medium.GetMF(filling);

            // 1. Consider lines
            for (int i = 0; i < 16; i++) 
            {
                string strItemID = (i + 1).ToString();
                if (i == 15) // Max
                    strItemID = strItemID + " (MCN)";
                else if (m_container.Line[i, 0] == referenceHeight)
                    strItemID = strItemID + " (SCN)";
                
                // check if ref height appears between static pressure indicator #i and #i+1 and add row in table
                if (!m_container.IsMCN() && i > 0 && m_container.Line[i - 1, 0] < referenceHeight && referenceHeight < m_container.Line[i, 0])
                    addItem("SCN", referenceHeight, m_container.GetFilling(referenceHeight), fMF);
                
                // add row in table
                addItem(strItemID, m_container.Line[i, 0], m_container.Line[i, 1], fMF);
                
            }

        }

    }
}
