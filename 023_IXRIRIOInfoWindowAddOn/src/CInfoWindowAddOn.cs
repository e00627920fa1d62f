/*
 * Exposes a single CInfoWindow to the host through ITV4AddOn. It forwards the database and the
 * settings to that window, returns null for menu items, toolbar items and list view columns, and
 * does nothing on start.
 */
using System.Collections.Generic;
using System.Windows;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseLayoutEngine;



namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowAddOn : ITV4AddOn
    {
        /// <summary>
        /// Created together with the add-on. addOnWindows returns this same instance every time,
        /// wrapped in a new one-element array.
        /// </summary>
        CInfoWindow m_ctrlInfoWindow = new CInfoWindow();
        public IList<IAddOnWindow> addOnWindows {
            get{ return new IAddOnWindow[] { m_ctrlInfoWindow }; }
        }

        public IList<IAddOnMenuItem> addOnMenuItems {
            get { return null; }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems {
            get { return null; }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns {
            get { return null; }

        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_ctrlInfoWindow.setDatabase(a_database);
        }

        /// <summary>
        /// Must run before setDatabase, because setDatabase loads the file named in these settings.
        /// </summary>
        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_ctrlInfoWindow.otherSettings = a_otherSettings;
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }
    }
}
