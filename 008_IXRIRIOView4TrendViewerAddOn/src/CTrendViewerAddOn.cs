using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// The trend viewer add-on: its window of trend tabs, its entry in the options menu and its
  /// tool bar button for the individual online mode. The window registers the TrendViewer.*
  /// commands with the control manager when it gets the database.
  /// </summary>
  public class CTrendViewerAddOn : ITV4AddOn
  {
    private readonly CTrendViewerAddOnWindow m_window = new CTrendViewerAddOnWindow();
    private readonly CTrendViewerMenuItem m_menuItem;
    private readonly CTrendViewerOnlineToolBarItem m_toolBarItem;

    public CTrendViewerAddOn()
    {
      m_menuItem = new CTrendViewerMenuItem(m_window);
      m_toolBarItem = new CTrendViewerOnlineToolBarItem(m_window);
    }

    public IList<IAddOnWindow> addOnWindows
    {
      get { return new IAddOnWindow[] { m_window }; }
    }

    public IList<IAddOnMenuItem> addOnMenuItems
    {
      get { return new IAddOnMenuItem[] { m_menuItem }; }
    }

    public IList<IAddOnToolBarItem> addOnToolBarItems
    {
      get { return new IAddOnToolBarItem[] { m_toolBarItem }; }
    }

    public IList<IAddOnListViewColumn> addOnListViewColumns
    {
      get { return null; }
    }

    /// <summary>
    /// The program hands the settings over before the database, which the window's defaults
    /// read.
    /// </summary>
    public void setOtherSettings(Dictionary<string, string> a_otherSettings)
    {
      m_window.otherSettings = a_otherSettings;
    }

    public void setDatabase(IBaseDatabase a_database)
    {
      m_window.setDatabase(a_database);
    }

    public void startAddOn()
    {
    }

    public void startAddOnsCompleted()
    {
    }
  }
}
