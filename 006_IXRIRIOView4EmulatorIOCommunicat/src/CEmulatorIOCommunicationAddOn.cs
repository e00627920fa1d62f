/*
 * Exposes one window to the host through the add-on interface, passing the database, extra
 * settings and start call straight to that window and offering no menu, toolbar or list-view
 * items. The window is created once with the add-on, so every call reaches the same instance.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
    public class CEmulatorIOCommunicationAddOn : ITV4AddOn
    {
        private CEmulatorIOCommunicationAddOnWindow m_ctrlEmulatorIOCommunicationAddOnWindow = new CEmulatorIOCommunicationAddOnWindow();
        public CEmulatorIOCommunicationAddOn()
        {
        }

        public IList<IAddOnWindow> addOnWindows
        {
            // Each read builds a new one-element array around the single window.
            get { return new IAddOnWindow[] { m_ctrlEmulatorIOCommunicationAddOnWindow }; }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            // Returns null, not an empty list, when there are no items.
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
            m_ctrlEmulatorIOCommunicationAddOnWindow.setDatabase(a_database);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_ctrlEmulatorIOCommunicationAddOnWindow.otherSettings = a_otherSettings;
        }

        public void startAddOn()
        {
            m_ctrlEmulatorIOCommunicationAddOnWindow.startAddOn();
        }

        /// <summary>
        /// Nothing runs once all add-ons have started.
        /// </summary>
        public void startAddOnsCompleted()
        {
        }

    }
}
