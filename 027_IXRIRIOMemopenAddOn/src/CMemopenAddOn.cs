/*
 * Registers with the host as an add-on that offers one menu entry and reports null for windows,
 * toolbar items and list columns. setOtherSettings has to come before setDatabase, because the
 * entry is built there with whatever settings are stored at that moment.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemopenAddOn
{
  public class CMemopenAddOn : ITV4AddOn
  {
    private IAddOnMenuItem[] m_menuItems;
    private IBaseDatabase m_database;
    private Dictionary<string, string> m_otherSettings;

    public IList<IAddOnWindow> addOnWindows
    {
      get
      {
        return null;
      }
    }

    public IList<IAddOnMenuItem> addOnMenuItems
    {
      get
      {
        return m_menuItems;
      }
    }

    public IList<IAddOnToolBarItem> addOnToolBarItems
    {
      get
      {
        return null;
      }
    }

    public IList<IAddOnListViewColumn> addOnListViewColumns
    {
      get
      {
        return null;
      }
    }

    public void setDatabase(IBaseDatabase a_database)
    {
      m_database = a_database;
      // Each call builds a new entry that subscribes to the database and remote-control events
      // again, and null settings make its constructor throw.
      m_menuItems = new IAddOnMenuItem[] { new CMainMenuEntry(m_database, m_otherSettings) };
    }

    public void setOtherSettings(Dictionary<string, string> a_otherSettings)
    {
      m_otherSettings = a_otherSettings;
    }

    public void startAddOn()
    {
    }

    public void startAddOnsCompleted()
    {
    }
  }
}
