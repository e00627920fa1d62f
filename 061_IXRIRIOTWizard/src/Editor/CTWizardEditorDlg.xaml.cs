/*
 * Editor window for a wizard's layout data. setTWizard loads a CTWizardDataModel from the wizard
 * window's dataset, binds it as DataContext and listens for model changes. Each change arms a
 * short countdown that a 250 ms background timer decrements; at zero the model is written to a
 * fresh dataset and pushed into the wizard window as a live preview, and the previous dataset is
 * restored if processing throws. Navigation between page, panel and choice tables records earlier
 * positions on a stack for the Back command. The window cancels its own close until the main
 * application window closes.
 */
namespace IXRIRIO.TWizard.Editor
{
#   region Using derective

using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;

using IXRIRIO.TWizard.DataModel;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;

#   endregion

public partial class CTWizardEditorDlg : Window
{
    /// <summary>
    /// Routed command for stepping back through m_posStack; updateBackButtonState makes WPF requery
    /// its CanExecute so its enabled state follows the stack.
    /// </summary>
    public readonly static RoutedUICommand backCommand = new RoutedUICommand("Back", "Back", typeof(CTWizardEditorDlg));

    /// <summary>
    /// While false, OnClosing cancels every close; in the code here it is only set to true from
    /// MainWindow_Closing.
    /// </summary>
    internal bool allowClose { get; set; }

    /// <summary>
    /// A new timer is created each time the window becomes visible and is stopped when it is
    /// hidden.
    /// </summary>
    private DispatcherTimer m_applyTimer;
    /// <summary>
    /// The number of 250 ms intervals until the data is applied to the wizard. Each time the data model changes,
    /// this value is reset to a specific time (deferring any apply attempts). 
    /// </summary>
    private int             m_nApplyCountDown;
    /// <summary>
    /// Set by triggerApply and cleared by saveToFile; OnClosing only offers to save while it is
    /// true.
    /// </summary>
    private bool            m_bModified;
    /// <summary>
    /// Both fields are set by setTWizard, which has to run before apply, saving or the add and
    /// delete buttons can work.
    /// </summary>
    private CTWizardWindow  m_wizardWindow;
    private CTWizardDataModel m_dataModel;
    private bool m_bInApply; // Set while apply is running: avoids recursions.
    /// <summary>
    /// While true, the three selection-changed handlers leave m_posStack intact, so tab and table
    /// changes made by goto methods or Back do not erase the history.
    /// </summary>
    private bool m_bInNavigation;

    /// <summary>
    /// Earlier positions, most recent on top: pushed by addCurrentPosToBackStack, popped by Back,
    /// cleared when the user picks a table in a combo box.
    /// </summary>
    private Stack<CLayoutTable> m_posStack = new Stack<CLayoutTable>();

    public CTWizardEditorDlg()
    {
        this.InitializeComponent();

        allowClose = false;
        this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(CTWizardEditorDlg_IsVisibleChanged);


        // The main window's Closing event is subscribed through CWPFInvokeWrapper bound to the
        // application object, not directly in this constructor.
        new CWPFInvokeWrapper(System.Windows.Application.Current).invoke((MethodInvoker)delegate()
        {
            System.Windows.Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
        });

    }

    /// <summary>
    /// Closing the main window lifts the close block and closes this editor, so OnClosing lets the
    /// close through and may offer to save pending changes.
    /// </summary>
    void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        new CWPFInvokeWrapper(this).invoke((MethodInvoker)delegate()
        {
            allowClose = true;
            this.Close();
        });
    }

    void CTWizardEditorDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (this.IsVisible)
        {
            // Background priority lets the tick wait behind input and rendering work on the same
            // dispatcher.
            m_applyTimer = new System.Windows.Threading.DispatcherTimer(
                    TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, applyTimerTick, Dispatcher);
            m_applyTimer.Start();
        }
        else
            m_applyTimer.Stop();
    }


    /// <summary>
    /// If a data modification is pending (m_nApplyCountDown > 0), the timer counts down.
    /// If the value eventually reaches 0, apply is executed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void applyTimerTick(object sender, EventArgs e)
    {
        // triggerApply sets the counter to 2, so apply runs on the second tick after the last
        // change. With a change at t and the next tick at t+100 ms, the counter drops to 1 there
        // and to 0 at t+350 ms. A further edit in between resets it to 2, so rapid edits keep
        // deferring the preview.
        if (m_nApplyCountDown > 0)
        {
            m_nApplyCountDown--;
            if (m_nApplyCountDown == 0)
                apply(false);
        }
    }

    /// <summary>
    /// Catch close attempts
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosing(CancelEventArgs e)
    {
        // A close is cancelled unless allowed. The save prompt appears only on an allowed close
        // with unsaved changes; answering No discards them without saving.
        e.Cancel = !this.allowClose;
        if (this.allowClose && m_bModified)
        {
            // Brings the editor to the front before the modal question is shown.
            Activate();
            if (CMessageBox.Show("Änderungen Speichern ?",
                                    "Möchten Sie die Änderungen in die Datenbank-Datei speichern ?",
                                    "Speichern?",
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Yes)
                saveToFile();
        }
    }

    internal void setTWizard(CTWizardWindow a_wizardWindow, string a_strFamily)
    {
        m_wizardWindow = a_wizardWindow;
        // Topmost is turned off on the wizard window.
        m_wizardWindow.Topmost = false;
        // switch the animation type to none! This will prevent problems with the preview movie
        m_wizardWindow.animationType = AnimationType.None;

        // Keeps the resource language in step with later database language changes; the initial
        // language is set below once the model exists.
        m_wizardWindow.database.languageChangedEvent += new EventHandler(database_languageChangedEvent);

        // create the data model and link everything up
#       region Load the dataset
        m_dataModel = new CTWizardDataModel();
        // Loading happens before modelChangedEvent is subscribed at the end of this method, so
        // changes raised while loading do not arm an apply.
        m_dataModel.loadFromDataset(m_wizardWindow.dataset, a_strFamily);
#       endregion

        m_dataModel.rm.setLanguage(m_wizardWindow.database.language);

        m_ctrlEditMainTableUserControl.init(m_dataModel.mainTable);
        m_ctrlEditLinksUserControl.init(m_dataModel.linksTable, m_wizardWindow.database);

        this.DataContext = m_dataModel;

        m_dataModel.modelChangedEvent += new EventHandler(m_dataModel_modelChangedEvent);
    }

    void m_dataModel_modelChangedEvent(object sender, EventArgs e)
    {
        triggerApply();
    }

    /// <summary>
    /// Ignored while apply is running, so model edits made by apply itself neither rearm the
    /// countdown nor mark the data modified.
    /// </summary>
    internal void triggerApply()
    {
        if (m_bInApply)
            return;
        m_nApplyCountDown = 2;
        m_bModified = true;
    }

    /// <summary>
    /// The language of the database changed, so switch the resource language
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void database_languageChangedEvent(object sender, EventArgs e)
    {
        m_dataModel.rm.setLanguage(m_wizardWindow.database.language);
    }

    /// <summary>
    /// Apply the changes to the dataset in the wizard and update it
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_ctrlApplyAndRestartButton_Click(object sender, RoutedEventArgs e)
    {
        apply(true);
    }

    /// <summary>
    /// Builds a new dataset from the model and hands it to the wizard window. A preview (a_bRestart
    /// false) with a table shown in the page editor temporarily makes that page the start page and
    /// turns its AutoNext entry to NextMode.No. This way the wizard opens on the edited page and
    /// does not move on by itself. Both changes are undone right after the dataset is written, so
    /// they never stay in the model.
    /// </summary>
    private void apply(bool a_bRestart)
    {
        if (m_bInApply)
            return;
        m_bInApply = true;

        CTurboDataSet dataset = new CTurboDataSet();
        // Remembered so the real start page can be restored once the snapshot is taken.
        CPageTableLink oldStartPage = m_dataModel.mainTable.startPage;
        Object oldAutoNextValue = null;
        if (!a_bRestart && m_ctrlPageLayoutEntriesUserControl.currentLayoutTable != null) // Preview (ohne Restart):
        {                                                           // at first set PageId = Startpage for velocity
            m_dataModel.mainTable.startPage = new CPageTableLink(m_dataModel);
            m_dataModel.mainTable.startPage.link = (CPageTable)m_ctrlPageLayoutEntriesUserControl.currentLayoutTable;

            // Any AutoNext on current layouttable ? -> must be deleted for preview
            CLayoutTableEntry l = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.AutoNext);
            if (l != null) // Yes
            {
                oldAutoNextValue = l.Value.entryValue; //remember for rollback on error!
                l.Value.entryValue = NextMode.No;
            }
        }

        // The snapshot is taken while the temporary start page and AutoNext value are in place.
        m_dataModel.saveToDataset(dataset);

        m_dataModel.mainTable.startPage = oldStartPage;
        // Null here means no AutoNext entry was found or its value was null; in that case nothing
        // is restored. Otherwise the entry is looked up again on the same table.
        if (oldAutoNextValue != null)
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType((CLayoutEntryType)CTWizardLayoutEntryType.AutoNext).Value.entryValue = oldAutoNextValue;

        // Kept so the wizard can fall back to the last dataset it processed if the new one fails.
        CTurboDataSet oldDataset = m_wizardWindow.dataset;
        try
        {
            m_wizardWindow.dataset = dataset;
            m_wizardWindow.processDataset();
            // A successful apply hides any earlier error message.
            m_ctrlErrorLabel.Visibility = System.Windows.Visibility.Hidden;
        }
        catch (Exception e1)
        {
            // The exception message is shown in the editor, and the wizard is reloaded with its
            // previous dataset.
            m_ctrlErrorLabel.Text = e1.Message;
            m_ctrlErrorLabel.Visibility = System.Windows.Visibility.Visible;
            m_wizardWindow.dataset = oldDataset;
            m_wizardWindow.processDataset();
        }
        m_bInApply = false;
    }

    private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
    {
        saveToFile();
    }

    /// <summary>
    /// Highlight properties are removed from the live model before it is written, so they are gone
    /// from the editor as well, not only from the file. The modified flag is cleared only after
    /// saveXml returns.
    /// </summary>
    private void saveToFile()
    {
        CTurboDataSet dataset = new CTurboDataSet();
        removeHighlights(m_dataModel.layoutTables);
        m_dataModel.saveToDataset(dataset);

        // Save the data in the XML file...
        dataset.saveXml(m_wizardWindow.xmlFileName);

        m_bModified = false;
    }

    /// <summary>
    /// remove the highlights as these are only helper methods and should not be saved
    /// </summary>
    /// <param name="a_tableList"></param>
    private void removeHighlights(IList a_tableList)
    {
        // The break stops at the first highlight property in each entry, so at most one is removed
        // per entry per call. It also keeps the loop from running on after RemoveAt has shifted
        // the indexes.
        foreach (CLayoutTable table in a_tableList)
        {
             // search for highlights and remove them
            foreach (CLayoutTableEntry entry in table.layoutEntries)
            {
                for (int i = 0; i < entry.properties.Count; i++)
                {
                    CBaseLayoutEngineProperty property = entry.properties[i];
                    if (property.propertyType == CPropertyType.highlight)
                    {
                        entry.properties.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes the table shown on the selected tab; if none of the three tabs matches, nothing is
    /// pushed. A null current table is pushed as null, and Back later pops it without changing
    /// anything.
    /// </summary>
    private void addCurrentPosToBackStack()
    {
        if (m_ctrlTabControl.SelectedItem == m_ctrlPageTabItem)
        {
            m_posStack.Push(m_ctrlPageLayoutEntriesUserControl.currentLayoutTable);
        }
        if (m_ctrlTabControl.SelectedItem == m_ctrlPanelTabItem)
        {
            m_posStack.Push(m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable);
        }
        if (m_ctrlTabControl.SelectedItem == m_ctrlChoiceTabItem)
        {
            m_posStack.Push(m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable);
        }
        updateBackButtonState();
    }

    private void updateBackButtonState()
    {
        // Makes WPF re-evaluate CanExecute for commands such as backCommand, which reads
        // m_posStack.Count.
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// The current position is pushed before the tab and table change, so Back returns to where the
    /// user was. The same pattern is used by gotoPanel and gotoChoice.
    /// </summary>
    internal void gotoPage(CPageTable a_pageTable)
    {
        m_bInNavigation = true;
        addCurrentPosToBackStack();

        m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
        m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = a_pageTable;
        m_bInNavigation = false;
    }

    internal void gotoPanel(CPanelTable a_panelTable)
    {
        m_bInNavigation = true;
        addCurrentPosToBackStack();

        m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
        m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = a_panelTable;
        m_bInNavigation = false;
    }

    internal void gotoChoice(CChoiceTable a_choiceTable)
    {
        m_bInNavigation = true;
        addCurrentPosToBackStack();

        m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
        m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = a_choiceTable;
        m_bInNavigation = false;
    }

    private void BackCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Also guards Back, since Stack.Pop throws on an empty stack.
        e.CanExecute = m_posStack.Count > 0;
    }

    /// <summary>
    /// Restores the tab and table by the runtime type of the popped table. The flag keeps the
    /// resulting selection changes from clearing the rest of the stack.
    /// </summary>
    private void BackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        m_bInNavigation = true;
        CLayoutTable oldLayoutTable = m_posStack.Pop();
        if (oldLayoutTable is CPageTable)
        {
            m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = oldLayoutTable;
        }
        if (oldLayoutTable is CPanelTable)
        {
            m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = (CPanelTable)oldLayoutTable;
        }
        if (oldLayoutTable is CChoiceTable)
        {
            m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = (CChoiceTable)oldLayoutTable;
        }
        updateBackButtonState();
        m_bInNavigation = false;
    }

    private void m_ctrlPageSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Picking a page also arms a preview, because apply(false) uses the page editor's current
        // table as the start page.
        triggerApply();
        if (!m_bInNavigation)
            clearPosStack();
    }

    private void m_ctrlChoiceSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!m_bInNavigation)
            clearPosStack();
    }

    private void m_ctrlPanelSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!m_bInNavigation)
            clearPosStack();
    }

    private void clearPosStack()
    {
        m_posStack.Clear();
        updateBackButtonState();
    }

    private void m_ctrlDeletePageButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        CPageTable currentTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable as CPageTable;

        // The default button is the second one ("Nicht löschen"), so deletion needs an explicit
        // click on the first.
        if (CMessageBox.Show("Seite löschen ?", "Sind Sie sicher, dass Sie die Seite "+currentTable.name+" löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
        {
            // The editor's table is cleared before the table is removed from the model.
            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null;
            m_dataModel.layoutTables.Remove(currentTable);
        }
    }

    private void m_ctrlDeleteChoiceButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        CChoiceTable currentTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable as CChoiceTable;

        if (CMessageBox.Show("Choice löschen ?", "Sind Sie sicher, dass Sie die Choice " + currentTable.name + " löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
        {
            m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null;
            m_dataModel.layoutTables.Remove(currentTable);
        }
    }

    private void m_ctrlDeletePanelButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        CPanelTable currentPanelTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable as CPanelTable;

        if (CMessageBox.Show("Panel löschen ?", "Sind Sie sicher, dass Sie die Auswahl " + currentPanelTable.name + " löschen möchten ?", "Warnung", new string[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Button1)
        {
            m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null;
            m_dataModel.layoutTables.Remove(currentPanelTable);
        }
    }

    /// <summary>
    /// A free name is found by appending underscores: if "PAGE_Unnamed" and "PAGE_Unnamed_" exist,
    /// the new page is "PAGE_Unnamed__". The name is fixed before the class dialog opens.
    /// </summary>
    private void m_ctrlAddPageButton_Click(object sender, RoutedEventArgs e)
    {
        string rootName = "PAGE_Unnamed";

        string name = rootName;
        while (m_dataModel.getPageFromName(name) != null)
            name += "_";
        CChoosePageClassDialog dlg = new CChoosePageClassDialog();
        bool? bDlgResult = dlg.ShowDialog();
        // A null dialog result, as after closing the dialog without choosing, counts as cancel.
        if ((bDlgResult ?? false) == true)
        {
            // The chosen page type is built by reflection, so it needs a public constructor taking
            // the name and the data model. Each new page starts with a PageID entry.
            CPageTable newPageTable = (CPageTable)Activator.CreateInstance(dlg.pageTableType, new object[] { name, m_dataModel });
            newPageTable.layoutEntries.Add(new CLayoutTableEntry((CLayoutEntryType)CTWizardLayoutEntryType.PageID, newPageTable));

            m_dataModel.layoutTables.Add(newPageTable);

            m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = newPageTable;

            // Unlike choices and panels, a new page arms a preview.
            triggerApply();
        }
    }

    private void m_ctrlAddChoiceButton_Click(object sender, RoutedEventArgs e)
    {
        string rootName = "CHOICE_Unnamed";

        string name = rootName;
        while (m_dataModel.getChoiceFromName(name) != null)
            name += "_";

        // New choices and panels start with one Text entry and are named by the same underscore
        // rule as pages.
        CChoiceTable newChoiceTable = new CChoiceTable(name, m_dataModel);
        newChoiceTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, newChoiceTable));

        m_dataModel.layoutTables.Add(newChoiceTable);

        m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = newChoiceTable;
    }

    private void m_ctrlAddPanelButton_Click(object sender, RoutedEventArgs e)
    {
        string rootName = "PANEL_Unnamed";

        string name = rootName;
        while (m_dataModel.getPanelFromName(name) != null)
            name += "_";

        CPanelTable newPanelTable = new CPanelTable(name, m_dataModel);
        newPanelTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, newPanelTable));

        m_dataModel.layoutTables.Add(newPanelTable);

        m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = newPanelTable;
    }

    private void m_ctrlPageSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        // The callback lets the dialog look up layout tables by name through the data model.
        CRenameDlg settingsDlg = new CRenameDlg();
        settingsDlg.getTableByNameCallback = new CRenameDlg.getTableByNameDelegate(m_dataModel.getLayoutTableFromName);
        settingsDlg.layoutTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable;
        settingsDlg.ShowDialog();

        ((CollectionViewSource)FindResource("pageTables")).View.Refresh();

        m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null; // Problems with Template Selectors but this solves it
        m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = settingsDlg.layoutTable;
    }

    private void m_ctrlPanelSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        CRenameDlg settingsDlg = new CRenameDlg();
        settingsDlg.getTableByNameCallback = new CRenameDlg.getTableByNameDelegate(m_dataModel.getLayoutTableFromName);
        settingsDlg.layoutTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable;
        settingsDlg.ShowDialog();

        ((CollectionViewSource)FindResource("panelTables")).View.Refresh();

        // The table is set to null and then back again, as for pages, so the editor is rebuilt for
        // the possibly changed table.
        m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null;
        m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = settingsDlg.layoutTable;
    }

    private void m_ctrlChoiceSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
            return;

        CRenameDlg settingsDlg = new CRenameDlg();
        settingsDlg.getTableByNameCallback = new CRenameDlg.getTableByNameDelegate(m_dataModel.getLayoutTableFromName);
        settingsDlg.layoutTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable;
        settingsDlg.ShowDialog();

        ((CollectionViewSource)FindResource("choiceTables")).View.Refresh();

        m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null;
        m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = settingsDlg.layoutTable;
    }

    private void pageTables_Filter(object sender, FilterEventArgs e)
    {
        // Admits only CPageTable items, so a view using this filter lists pages alone; the choice
        // and panel filters below work the same way for their types.
        e.Accepted = e.Item is CPageTable;
    }

    private void choiceTables_Filter(object sender, FilterEventArgs e)
    {
        e.Accepted = e.Item is CChoiceTable;
    }

    private void panelTables_Filter(object sender, FilterEventArgs e)
    {
        e.Accepted = e.Item is CPanelTable;
    }
}
}
