using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.Commands;
using IXRIRIO.View4ModuleChooser;

namespace IXRIRIO.View4
{
    /// <summary>
    /// The running program: the module database, the application control manager and the logic
    /// provider, created by start before the main window opens, and the actions the command line
    /// asks for once the main window has started.
    /// </summary>
    internal static class CProgramm
    {
        private static bool m_bReadPending;
        private static bool m_bWritePending;

        public static CTV4BaseDatabase database { get; private set; }

        public static CTV4ApplicationControlManager applicationControlManager { get; private set; }

        internal static ITrovisView4LogicProvider logicProvider { get; private set; }

        internal static CCommandLineParser commandLine { get; private set; }

        /// <summary>
        /// Creates the program's objects from the command line and the settings. False when no
        /// module was chosen, so the program ends without a main window.
        /// </summary>
        internal static bool start(string[] a_strArgs)
        {
            commandLine = new CCommandLineParser(a_strArgs);
            waitForPredecessor();
            if (commandLine.forceSoftwareRendering)
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }

            CSettingsManager.settingsProvider = new CWindowsSettingsManagerProvider();
            logicProvider = new CWindowsTrovisView4LogicProvider();
            CChooseModuleDlg.resourceManager = CGUIResourceManager.resourceManager;
            if (commandLine.language != null)
            {
                CGUIResourceManager.resourceManager.setLanguage(commandLine.language);
            }

            string moduleFullKey;
            int versionNr;
            if (!chooseModule(out moduleFullKey, out versionNr))
            {
                return false;
            }

            // the common texts follow /l or the language chosen in the module chooser
            CWPFCommonLanguages.rm.setLanguage(CGUIResourceManager.language);
            database = new CTV4BaseDatabase(moduleFullKey);
            // no version (0) selects the database's current version
            database.loadModule(versionNr > 0 ? versionNr : -1);
            database.language = CGUIResourceManager.language;
            applicationControlManager = new CTV4ApplicationControlManager(database, logicProvider);

            CWPFMessageBoxProvider messageBoxProvider = new CWPFMessageBoxProvider();
            messageBoxProvider.loadAnswers();
            database.setAdditionalValue("ApplicationRemoteControl", applicationControlManager);
            database.setAdditionalValue("MessageBoxProvider", messageBoxProvider);
            database.setAdditionalValue("ModuleDirectory", database.moduleDirectory);
            database.setAdditionalValue("ModuleFullKey", moduleFullKey);
            database.setAdditionalValue("ModuleKey", database.moduleKey);
            database.setAdditionalValue("ApplicationTitle", database.applicationTitle);
            database.setAdditionalValue("DebugMode", CApplicationConfig.debug);
            database.setAdditionalValue("OperatingMode", applicationControlManager.operatingMode);
            database.setAdditionalValue("ClientServerContext", IXRIRIO.Common.EClientServerContexts.Local);
            // each user of the adapter gets one of its own
            database.setAdditionalValue("EasyCommunicationAdapter", new CEasyCommunicationAdapterFactory(applicationControlManager.communicationManager));
            // the module's post-read hook sees the start once, before a start file is loaded; a
            // hook that throws is shown and the program goes on, as after a read
            try
            {
                applicationControlManager.globalPostRead(TTV4Action.Start);
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }

            // the add-ons get the database with all additional values set
            applicationControlManager.loadAddOns(CSettingsManager.getInstalledAddOns(moduleFullKey));
            CCommunicationProgressDialogManager.cpdm.init(applicationControlManager);
            CRecentFileList.load();

            setStartUserLevel();
            loadStartFile();

            m_bReadPending = commandLine.read;
            m_bWritePending = commandLine.write;
            applicationControlManager.appStartedEvent += applicationControlManager_appStartedEvent;
            return true;
        }

        /// <summary>
        /// Sets the level chosen in the user level combo box. A level that needs no password is
        /// set at once; otherwise the user level dialog asks for the password.
        /// </summary>
        public static void setUserLevel(int a_nLevel, string a_strLevelName)
        {
            if (a_nLevel == database.userLevel)
            {
                return;
            }
            requestUserLevel(a_nLevel, a_strLevelName, "", true);
        }

        /// <summary>
        /// The user level dialog holds the password rules (passwords per level, dongle salts,
        /// master keys): it is filled with the level and password, and the level is taken when the
        /// dialog would accept it. Otherwise the dialog is shown, if allowed.
        /// </summary>
        private static void requestUserLevel(int a_nLevel, string a_strLevelName, string a_strPassword, bool a_bShowDialog)
        {
            CUserLevelDlg dlg = new CUserLevelDlg();
            dlg.setUserLevelName(a_strLevelName);
            dlg.setPassword(a_strPassword ?? "");
            if (dlg.m_ctrlOKButton.IsEnabled)
            {
                database.userLevel = a_nLevel;
                return;
            }
            if (a_bShowDialog)
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                {
                    dlg.Owner = Application.Current.MainWindow;
                }
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// /u takes a level name or number, with an optional password after a colon. Without /u
        /// the module starts with the level stored in the settings.
        /// </summary>
        private static void setStartUserLevel()
        {
            database.userLevel = CWindowsSettingsManagerProvider.getStartupUserLevel(database.moduleFullKey);
            string strLevel = commandLine.userLevel;
            if (strLevel == null)
            {
                return;
            }
            string[] names = database.currentLevelTable.names;
            int[] ids = database.currentLevelTable.ids;
            int nLevel;
            bool bIsNumber = int.TryParse(strLevel, out nLevel);
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == strLevel || (bIsNumber && ids[i] == nLevel))
                {
                    requestUserLevel(ids[i], names[i], commandLine.userLevelPassword, !commandLine.invisible);
                    return;
                }
            }
        }

        /// <summary>
        /// /db names the module, as "module" or "module:version"; the family comes from the
        /// installed modules. Without /db the module chooser asks.
        /// </summary>
        private static bool chooseModule(out string a_strModuleFullKey, out int a_nVersionNr)
        {
            a_strModuleFullKey = null;
            a_nVersionNr = 0;
            if (commandLine.moduleKey != null)
            {
                string moduleKey = commandLine.moduleKey;
                a_strModuleFullKey = CSettingsManager.installedModulesKeys.FirstOrDefault(s => s.Equals(moduleKey, StringComparison.OrdinalIgnoreCase) || s.Split('\\')[1].Equals(moduleKey, StringComparison.OrdinalIgnoreCase));
                if (a_strModuleFullKey == null)
                {
                    CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strModuleNotInstalled").Replace("$MODULE$", moduleKey), "IXRIRIO View4", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (commandLine.version != null)
                {
                    a_nVersionNr = int.Parse(commandLine.version);
                }
                return true;
            }

            CChooseModuleDlg dlg = new CChooseModuleDlg();
            dlg.showTV4Title = true;
            dlg.showLinkButton = true;
            dlg.deviceAutoDetection = true;
            if (!(dlg.ShowDialog() ?? false))
            {
                return false;
            }
            // the device picked in the detection list is the one the communication connects to
            dlg.detectedAndSelectedDevice?.setConnectionAsCurrent();
            a_strModuleFullKey = dlg.family + "\\" + dlg.moduleKey;
            a_nVersionNr = dlg.version;
            return true;
        }

        /// <summary>
        /// /waitForProcessExit names the process that started this one to take over its file; it
        /// must end first.
        /// </summary>
        private static void waitForPredecessor()
        {
            int processId;
            if (commandLine.waitForProcessExit == null || !int.TryParse(commandLine.waitForProcessExit, out processId))
            {
                return;
            }
            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    process.WaitForExit();
                }
            }
            catch (ArgumentException)
            {
                // the process has already ended
            }
        }

        /// <summary>
        /// A file on the command line is loaded before the main window opens, and deleted after
        /// loading with /deleteLoadedFile (a temporary file of a restarted program).
        /// /convertToVersion then converts it.
        /// </summary>
        private static void loadStartFile()
        {
            if (commandLine.fileName == null)
            {
                return;
            }
            try
            {
                if (applicationControlManager.loadFile(commandLine.fileName) && !commandLine.deleteLoadedFile)
                {
                    CRecentFileList.openFile(commandLine.fileName);
                }
                if (commandLine.convertToVersion != 0 && commandLine.convertToVersion != database.versionTable.currentVersionNr)
                {
                    bool bDataLossWarning;
                    bool bValuesChanged;
                    bool bHasVariableSettings;
                    applicationControlManager.convertVersion(commandLine.convertToVersion, out bDataLossWarning, out bValuesChanged, out bHasVariableSettings);
                }
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
            finally
            {
                if (commandLine.deleteLoadedFile)
                {
                    File.Delete(commandLine.fileName);
                }
            }
        }

        private static void applicationControlManager_appStartedEvent(object sender, EventArgs e)
        {
            continueCommandLineActions(default(AsyncCommResult), false, null);
        }

        /// <summary>
        /// Runs the actions of the command line one after another: read from the device (/r),
        /// write to the device (/w), save (/save), export (/export), print (/p, /pdlg); with /s or
        /// /e the program ends afterwards. Reading and writing run in the background and call this
        /// again when done.
        /// </summary>
        private static void continueCommandLineActions(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new asyncCommunicationDelegate(continueCommandLineActions), a_result, a_bVersionConverted, a_tag);
                return;
            }
            try
            {
                if (m_bReadPending)
                {
                    m_bReadPending = false;
                    applicationControlManager.beginReadCompleteDevice(new asyncCommunicationDelegate(continueCommandLineActions), null);
                    return;
                }
                if (m_bWritePending)
                {
                    m_bWritePending = false;
                    applicationControlManager.beginWriteCompleteDevice(new asyncCommunicationDelegate(continueCommandLineActions), null, true);
                    return;
                }
                if (commandLine.saveFileName != null)
                {
                    applicationControlManager.saveFileAs(commandLine.saveFileName, database.currentTreeTable.rootNode);
                }
                if (commandLine.exportFileName != null)
                {
                    CExportDialogCommand.export(commandLine.exportFileName);
                }
                if (commandLine.print)
                {
                    CPrintCommand.print(commandLine.printWithDialog ? TPrintOptions.DEFAULT : TPrintOptions.PRINT_DIRECTLY);
                }
            }
            catch (Exception x)
            {
                CHandledExceptionDlg.show(x);
            }
            if (commandLine.invisible)
            {
                Application.Current.MainWindow.Close();
            }
        }
    }
}
