/*
 * Fills the About window with the program, module, runtime and rendering details. The constructor
 * calls the set methods in a fixed order, because several of them append to text that an earlier
 * one wrote. For example, setSourceCodeRev appends to the program version that setProgramVersion
 * set, and setBetaAssembiesList appends its suffix to the header after the major version is
 * already there. Module facts come from the global CProgramm.database, and version facts come from
 * the control manager that is passed in. For beta builds or local configuration paths, the window
 * also shows extra rows with clickable paths that open the database file or the module directory
 * through the shell.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Runtime.Versioning;

using Microsoft.Win32;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4;

public partial class CAboutDlg : Window {
  private CTV4ApplicationControlManager m_applicationControlManager;

  public CAboutDlg(CTV4ApplicationControlManager a_applicationControlManager) {
    InitializeComponent();

    m_applicationControlManager = a_applicationControlManager;
    CGUIResourceManager.resourceManager.translateControl(this);

    // setProgramVersion must run before setBetaAssembiesList and setSourceCodeRev, because both
    // append to the text it sets. For example, the header ends up as the base text, then " 4",
    // then " BETA".
    setProgramVersion();
    setModuleVersion();
    setNetVersion();
    setRenderTier();

    setBetaAssembiesList();
    setSourceCodeRev();
  }

  private void setSourceCodeRev() {
    object[] objs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(SourceCodeRevisionAttribute), false);
    if (objs.Length > 0) {
      SourceCodeRevisionAttribute scr = (SourceCodeRevisionAttribute)objs[0];
      // The revision goes in parentheses after the version text, and only when the executing
      // assembly carries the attribute. The first attribute found is used.
      m_ctrlProgramVersionTextBox.Text += " (" + scr.sourceCodeRevInfo + ")";
    }
  }

  private void setBetaAssembiesList() {
    String strBetaInfo = "";
    bool bBetaFlag = BetaVersionAttribute.isBetaAppDomain();
    bool bNightlyBuild = BetaVersionAttribute.isNightlyBuildAppDomain();
    // This is true when getModuleDirectory returns a different directory for its false and true
    // arguments.
    bool bConfigChanges = CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false) != CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, true);

    // The path rows stay collapsed unless the build is beta, the two directories differ, or the
    // family or module configuration lies in a local path.
    if (bBetaFlag || bConfigChanges
        || CWindowsSettingsManagerProvider.isFamilyConfigInLocalPath(CProgramm.database.moduleFullKey)
        || CWindowsSettingsManagerProvider.isModuleConfigInLocalPath(CProgramm.database.moduleFullKey)) {
      m_ctrlModuleFilePathTextBlock.Visibility = Visibility.Visible;
      m_ctrlModuleFilePathHyperLinkTextBlock.Visibility = Visibility.Visible;
      m_ctrlModuleFilePathHyperLink.Inlines.Add(new Run(CProgramm.database.databaseFilename));
      m_ctrlModuleFilePathHyperLink.NavigateUri = new Uri(CProgramm.database.databaseFilename);

      m_ctrlModuleFilePathHyperLink.RequestNavigate += delegate(object s, RequestNavigateEventArgs e) {
        // The path is wrapped in quotes before it is passed to the shell. A failure to start is
        // shown in a dialog and not rethrown.
        string path = "\"" + CProgramm.database.databaseFilename + "\"";
        try {
          Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        } catch {
          CommonWPFControls.CHandledExceptionDlg.show(new Exception("Failed to start:" + path));
        }
      };

      m_ctrlModuleDirTextBlock.Visibility = Visibility.Visible;
      m_ctrlModuleDirHyperLinkTextBlock.Visibility = Visibility.Visible;
      m_ctrlModuleDirHyperLink.Inlines.Add(new Run(CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false)));
      m_ctrlModuleDirHyperLink.NavigateUri = new Uri(CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false));

      m_ctrlModuleDirHyperLink.RequestNavigate += delegate(object s, RequestNavigateEventArgs e) {
        string path = "\"" + CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false) + "\"";
        try {
          Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        } catch {
          CommonWPFControls.CHandledExceptionDlg.show(new Exception("Failed to start:" + path));
        }
      };
    }

    if (bBetaFlag) {
      m_ctrlBetaAssembliesTextBlock.Visibility = Visibility.Visible;
      m_ctrlBetaAssembliesListBox.Visibility = Visibility.Visible;

      if (bNightlyBuild) {
        strBetaInfo = " Nightly";
      } else {
        strBetaInfo = " BETA";
      }

      // Only loaded assemblies that carry the beta mark are listed. The file date is added only
      // when the assembly's Location names an existing file.
      foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies()) {
        if (BetaVersionAttribute.isAssemblyBeta(ass)) {
          String strAssemblyInfo = ass.ToString();
          String strName = ass.Location;

          if (File.Exists(strName)) {
            FileInfo fi = new FileInfo(strName);
            DateTime lastsave = fi.LastWriteTime;
            strAssemblyInfo += ", Date=" + lastsave.Date.ToShortDateString();
          }

          m_ctrlBetaAssembliesListBox.Items.Add(strAssemblyInfo);
        }
      }
    }

    // This check comes after the beta branch, so " ALPHA" replaces " Nightly" or " BETA".
    if (CApplicationConfig.isAlphaFamily) {
      strBetaInfo = " ALPHA";
    }

    m_ctrlTVHeaderTextBlock.Text += strBetaInfo;
  }

  private void setRenderTier() {
    // RenderCapability.Tier keeps the tier in its high 16 bits, so the shift yields 0, 1 or 2.
    long tier = System.Windows.Media.RenderCapability.Tier >> 16;
    RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Avalon.Graphics");
    if (key != null) {
      object disableValue = key.GetValue("DisableHWAcceleration");
      // A nonzero DisableHWAcceleration value in the WPF graphics key, or a process set to
      // software-only rendering, makes the window report tier 0 whatever the hardware can do.
      if (disableValue != null && (int)disableValue != 0) {
        tier = 0;
      }
      key.Close();
    }

    if (System.Windows.Media.RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.SoftwareOnly) {
      tier = 0;
    }

    if (tier == 0) {
      m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier0Rendering");
      m_ctrlRenderTierTextBox.Background = Brushes.Red;
    } else if (tier == 1) {
      m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier1Rendering");
      m_ctrlRenderTierTextBox.Background = Brushes.Yellow;
    } else {
      m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier2Rendering");
      m_ctrlRenderTierTextBox.Background = Brushes.LightGreen;
    }
  }

  private void setNetVersion() {
    // IntPtr.Size * 8 gives 32 or 64 for the process's bitness.
    m_ctrlNetVersionTextBox.Text = System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription + " (" + System.Environment.OSVersion.ToString() + " " + (IntPtr.Size * 8).ToString() + " Bit)";
  }

  private void setModuleVersion() {
    CTV4VersionInfo versionInfo = m_applicationControlManager.getVersionInfo();
    m_ctrlModulVersionTextBox.Text = versionInfo.moduleVersionText;

    // The note that the database is not the original is appended only when the database is
    // modified and the build is not a nightly.
    if (versionInfo.isDatabaseModified) {
      // Prüfung ob die nightly build ist, dort ist der Databasechange erlaubt
      if (!BetaVersionAttribute.isNightlyBuildAppDomain()) {
        m_ctrlModulVersionTextBox.Text += " " + CGUIResourceManager.resourceManager.getString("strNotOrgDatabase");
      }
    }
  }

  private void setProgramVersion() {
    CTV4VersionInfo versionInfo = m_applicationControlManager.getVersionInfo();

    // The major version is appended to the header only when it is above 0.
    if (versionInfo.tv4Version.Major > 0) {
      m_ctrlTVHeaderTextBlock.Text += " " + versionInfo.tv4Version.Major.ToString();
    }
    m_ctrlProgramVersionTextBox.Text = versionInfo.tv4VersionText;

    // The family key is the part of moduleFullKey before the first backslash. For example, "A\B"
    // gives "A". The code expects a backslash to be present.
    string familyKey = CProgramm.database.moduleFullKey.Substring(0, CProgramm.database.moduleFullKey.IndexOf('\\'));

    string forString = CGUIResourceManager.resourceManager.getString("strFor") + " " + CWindowsSettingsManagerProvider.getTranslatedFamilyName(familyKey, CGUIResourceManager.language);
    m_ctrlFamilyTextBlock.Text = forString + " (" + CProgramm.database.moduleKey + ")";

  }

  private void m_ctrlHomePageIxririoHyperlink_Click(object sender, RoutedEventArgs e) {
    Process.Start(new ProcessStartInfo(m_ctrlHomePageIxririoHyperlink.NavigateUri.ToString()) { UseShellExecute = true });
  }
} // of class CAboutDlg
