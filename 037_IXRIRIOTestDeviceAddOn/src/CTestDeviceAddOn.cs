/*
 * Plugs the device test into the host as an add-on that contributes a single window and no menu
 * items, toolbar items or list columns. The database handed over by the host is passed straight to
 * that window, and the other lifecycle hooks do nothing.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TestDeviceAddOn
{
    public class CTestDeviceAddOn : ITV4AddOn
    {
        private CTestDeviceWindow m_ctrlTestDeviceWindow = new CTestDeviceWindow();

        #region ITV4AddOn Members

        public IList<IAddOnWindow> addOnWindows
        {
            // Returns a new one-element array on each call, always holding the same window
            // instance.
            get { return new IAddOnWindow[] { m_ctrlTestDeviceWindow }; }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get { return null; }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return null; }
        }

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_ctrlTestDeviceWindow.setDatabase(a_database);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            
        }

        public void startAddOn()
        {
            
        }

        public void startAddOnsCompleted()
        {
            
        }

        #endregion
    }
}
