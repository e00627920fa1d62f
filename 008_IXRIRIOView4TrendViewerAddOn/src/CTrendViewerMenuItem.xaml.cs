using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// Interaction logic for CTrendViewerMenuItem.xaml
  /// </summary>
  public partial class CTrendViewerMenuItem : MenuItem, IAddOnMenuItem
  {
    private CTrendViewerAddOnWindow m_trendViewerAddOnWindow;


    /// <summary>
    /// DataContext is set before InitializeComponent so bindings in the XAML resolve against the
    /// window from the start.
    /// </summary>
    public CTrendViewerMenuItem(CTrendViewerAddOnWindow a_trendViewerAddOnWindow)
    {
      DataContext = a_trendViewerAddOnWindow;
      InitializeComponent();

      m_trendViewerAddOnWindow = a_trendViewerAddOnWindow;

      // register change language event
      m_trendViewerAddOnWindow.rm.languageChangedEvent += rm_languageChangedEvent;

      //translate once!
      translate();
    }


    private void rm_languageChangedEvent(object sender, System.EventArgs e)
    {
      translate();
    }


    /// <summary>
    /// Called once at construction and again on every language change.
    /// </summary>
    private void translate()
    {
      // translate the entire menu item
      m_trendViewerAddOnWindow.rm.translateControl(this);
    }

    #region IAddOnMenuItem implementation
    public string parentMenuItemName
    {
      get { return "m_ctrlOptionMenuItem"; }
    }

    public string nextName
    {
      get { return null; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      // Sort position within the parent menu; the toolbar item uses 1000.
      get { return 1001; }
    }


    public object menuItem
    {
      get { return this; }
    }

    #endregion

    private void m_ctrlTrendViewerMenuItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Checked each time the visibility changes, because the default file can appear or disappear
      // between openings. "as string" yields null if the stored value is not a string, and
      // Path.Combine then throws. Loading defaults stays disabled while the trend viewer is
      // online.
      string strDefaultFilePath = Path.Combine(m_trendViewerAddOnWindow.database.getAdditionalValue("ModuleDirectory") as string, m_trendViewerAddOnWindow.getDefaultFileName());
      m_ctrlLoadDefaultsMenuItem.IsEnabled = File.Exists(strDefaultFilePath) && !m_trendViewerAddOnWindow.isTrendViewerOnline;
    }

    /// <summary>
    /// Invoked when load trend viewer from file was clicked.
    /// </summary>
    private void m_ctrlLoadMenuItem_Click(object sender, RoutedEventArgs e)
    {
      m_trendViewerAddOnWindow.loadGraph();
    }


    private void m_ctrlLoadDefaultsMenuItem_Click(object sender, RoutedEventArgs e)
    {
      // The current tree is deleted before the defaults are loaded.
      m_trendViewerAddOnWindow.deleteTrendViewerTree();
      m_trendViewerAddOnWindow.loadDefaultTrendViewerForCurrentVersion(false);
    }


    /// <summary>
    /// Invoked when one of the recorder's individual sampling times is clicked.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event's arguments.</param>
    private void SamplingTimeMenuItem_Click(object sender, RoutedEventArgs e)
    {
      // Each sampling time entry names its sampling time in its Tag and switches to the
      // individual online mode.
      m_trendViewerAddOnWindow.samplingTime = (TTrendViewerSamplingTimes)Enum.Parse(typeof(TTrendViewerSamplingTimes), (string)((MenuItem)sender).Tag);
      m_trendViewerAddOnWindow.onlineModeType = TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE;
    }


    private void m_ctrlOnlineWithMainAppMenuItem_Click(object sender, RoutedEventArgs e)
    {
      m_trendViewerAddOnWindow.onlineModeType = TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
    }


    private void m_ctrlNotOptimizingMenuItem_Click(object sender, RoutedEventArgs e)
    {
      m_trendViewerAddOnWindow.isOptimizationEnabled = false;
    }


    private void m_ctrlOptimizingMenuItem_Click(object sender, RoutedEventArgs e)
    {
      m_trendViewerAddOnWindow.isOptimizationEnabled = true;
    }
  }

  /// <summary>
  /// Determines which online mode is activated.
  /// </summary>
  public enum TTrendViewOnlineModeType { NONE, ONLINE_WITH_MAINAPP, INDIVIDUAL_ONLINE_MODE };


  /// <summary>
  /// The trend viewer's available sampling times in seconds.
  /// </summary>
  public enum TTrendViewerSamplingTimes
  {
    /// <summary>
    /// <para>
    /// Invalid sampling time. Indicator. A negative value which cannot be selected in the GUI
    /// but acts as a place holder for the sampling time which has been set by the user below
    /// 5 seconds (fastest available hard coded sampling time; TrendViewer2 performance is too
    /// low to support any faster sampling times by default).
    /// </para>
    /// </summary>
    INVALID = -1,
    /// <summary>
    /// Maximum sampling time. Plays the role of the zero and stands for the sampling time as
    /// configured in the core database.
    /// </summary>
    MAX = 0,
    /// <summary>
    /// Sampling time of 5 seconds.
    /// </summary>
    EVERY_5_SEC = 5,
    /// <summary>
    /// Sampling time of 10 seconds.
    /// </summary>
    EVERY_10_SEC = 10,
    /// <summary>
    /// Sampling time of 30 seconds.
    /// </summary>
    EVERY_30_SEC = 30,
    /// <summary>
    /// Sampling time of 1 minute.
    /// </summary>
    EVERY_1_MIN = 60,
    /// <summary>
    /// Sampling time of 5 minutes.
    /// </summary>
    EVERY_5_MIN = 300
  };
}
