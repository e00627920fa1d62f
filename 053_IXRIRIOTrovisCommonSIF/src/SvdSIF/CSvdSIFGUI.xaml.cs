/*
 * Lets the user pick values from a System View Description file for a set of parameter items and
 * writes the choices back into those items. setParameters splits the incoming list into four equal
 * blocks (names, addresses, masks, shifts) and builds one tab with a CSvdControl per entry, whose
 * Tag holds its index into the four lists. Loading a file through the text box or the browse
 * button makes it the DataContext of every control. updateParameters pushes stored values into
 * each control and writes a non-empty selection back, while a control's selectionChanged writes
 * its selection back directly; both then call fireEvents(true).
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using Microsoft.Win32;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    /// <summary>
    /// Interaction logic for CSvdSIFGUI.xaml
    /// </summary>
    public partial class CSvdSIFGUI : UserControl
    {
        #region members
        IApplicationInfo m_applicationInfo;
        IApplicationRemoteControl m_applicationRemoteControl;

        List<CSvdControl> m_ctrlSvdControls = new List<CSvdControl>();

        /// <summary>
        /// Four parallel lists indexed like m_ctrlSvdControls; entry i of each belongs to tab i.
        /// </summary>
        List<ITreeItem> m_NameParameters = new List<ITreeItem>();
        List<ITreeItem> m_AddressParameters = new List<ITreeItem>();
        List<ITreeItem> m_MaskParameters = new List<ITreeItem>();
        List<ITreeItem> m_ShiftParameters = new List<ITreeItem>();

        /// <summary>
        /// The last loaded file, kept so that tabs built later in setParameters get it as
        /// DataContext.
        /// </summary>
        CSvdFile m_svdFile;

        #endregion

        #region public interface
        public CSvdSIFGUI(IApplicationInfo a_applicationInfo, IApplicationRemoteControl a_applicationRemoteControl)
        {
            m_applicationInfo = a_applicationInfo;
            m_applicationRemoteControl = a_applicationRemoteControl;

            InitializeComponent();

            m_ctrlTabControl.SelectionChanged += new SelectionChangedEventHandler(tabControl_SelectionChanged);
        }

        void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateParameters();
        }

        public void setParameters(IList<ITreeItem> a_params)
        {
            m_NameParameters.Clear();
            m_AddressParameters.Clear();
            m_MaskParameters.Clear();
            m_ShiftParameters.Clear();
            m_ctrlSvdControls.Clear();

            m_ctrlTabControl.Items.Clear();

            // The list is read as four blocks of equal length: with 12 items nQuantParams is 3, so
            // the second tab (i = 1) takes items 1, 4, 7 and 10; with 13 items the last one is
            // ignored.
            int nQuantParams = a_params.Count / 4;

            for (int i = 0; i < nQuantParams; i++)
            {
                m_NameParameters.Add(a_params[i]);
                m_AddressParameters.Add(a_params[i + nQuantParams]);
                m_MaskParameters.Add(a_params[i + 2 * nQuantParams]);
                m_ShiftParameters.Add(a_params[i + 3 * nQuantParams]);

                CSvdControl ctrlSvdControl = new CSvdControl();
                if (m_svdFile != null)
                    ctrlSvdControl.DataContext = m_svdFile;
                m_ctrlSvdControls.Add(ctrlSvdControl);
                // The index lets m_ctrlSvdControl_selectionChanged find this control's entries in
                // the four lists.
                ctrlSvdControl.Tag = i;

                ctrlSvdControl.selectionChanged += new EventHandler(m_ctrlSvdControl_selectionChanged);

                TabItem tabItem = new TabItem();
                tabItem.Header = (i + 1).ToString() + ". Parameter";
                tabItem.Content = ctrlSvdControl;

                m_ctrlTabControl.Items.Add(tabItem);
            }
            updateParameters();
        }


        private void m_ctrlSvdFileNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Runs on each text change, so a partial path that names no existing file is
                // skipped silently.
                if (!File.Exists(m_ctrlSvdFileNameTextBox.Text))
                    return;

                CSvdFile svdFile = new CSvdFile(m_ctrlSvdFileNameTextBox.Text);
                m_svdFile = svdFile;

                foreach (CSvdControl ctrlSvdControl in m_ctrlSvdControls)
                    ctrlSvdControl.DataContext = svdFile;

                updateParameters();
            }
            catch (IOException ex)
            {
                // I/O errors go to the message box provider taken from the application info; other
                // exceptions go to the handled-exception dialog.
                IMessageBoxProvider messageBoxProvider = m_applicationInfo.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                messageBoxProvider.Show(ex);
            }
            catch (Exception ex)
            {
                CHandledExceptionDlg.show(ex);
            }
        }

        private void m_ctrlSelectSvdFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = m_ctrlSvdFileNameTextBox.Text;
            openFileDialog.Filter = "System View Description File (*.svd)|*.svd";

            if (openFileDialog.ShowDialog() != true)
                return;

            // Setting the text raises TextChanged, which loads the chosen file.
            m_ctrlSvdFileNameTextBox.Text = openFileDialog.FileName;
        }

        internal void updateParameters()
        {
            for (int i = 0; i < m_ctrlSvdControls.Count; i++)
            {
                m_ctrlSvdControls[i].selectedValueName  = m_NameParameters[i].Value;
                // Address and mask are stored as text and parsed as unsigned 32-bit integers; the
                // shift is read through intValue.
                m_ctrlSvdControls[i].selectedAddr       = UInt32.Parse(m_AddressParameters[i].Value);
                m_ctrlSvdControls[i].selectedMask       = UInt32.Parse(m_MaskParameters[i].Value);
                m_ctrlSvdControls[i].selectedShift      = m_ShiftParameters[i].intValue;

                m_ctrlSvdControls[i].updateSelection();

                // An empty name after updateSelection means nothing is selected, so the items are
                // left untouched and no event is fired.
                if (m_ctrlSvdControls[i].selectedValueName != "")
                {
                    setParameter(m_NameParameters[i], m_ctrlSvdControls[i].selectedValueName);

                    // Only when the stored address is 0 are address, mask and shift taken from the
                    // control's selection; otherwise only the name is written.
                    if (UInt32.Parse(m_AddressParameters[i].Value) == 0)
                    {
                        setParameter(m_AddressParameters[i], m_ctrlSvdControls[i].selectedAddr);
                        setParameter(m_MaskParameters[i], m_ctrlSvdControls[i].selectedMask);
                        setParameter(m_ShiftParameters[i], m_ctrlSvdControls[i].selectedShift);
                    }

                    // Called once per control that has a selection, so several tabs raise it
                    // several times in one pass.
                    m_applicationRemoteControl.fireEvents(true);
                }
            }
        }

        private void m_ctrlSvdControl_selectionChanged(object sender, EventArgs e)
        {
            CSvdControl ctrlSvdControl = sender as CSvdControl;

            // Tag is the index set in setParameters, so all four items belonging to this control
            // are updated together.
            int nID = (int)ctrlSvdControl.Tag;

            setParameter(m_NameParameters[nID],     ctrlSvdControl.selectedValueName);
            setParameter(m_AddressParameters[nID],  ctrlSvdControl.selectedAddr);
            setParameter(m_MaskParameters[nID],     ctrlSvdControl.selectedMask);
            setParameter(m_ShiftParameters[nID],    ctrlSvdControl.selectedShift);

            m_applicationRemoteControl.fireEvents(true);
        }
        #endregion
    }
}
