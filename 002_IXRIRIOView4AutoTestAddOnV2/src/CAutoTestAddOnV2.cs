/*
 * Adapts the host's add-on contract to a single AutoTestAddOnV2Window, passing the host's
 * database, settings and start-completion signal straight to it. That window is the add-on's only
 * contribution, and the menu, toolbar and list-view column lists are reported as null.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib;

namespace IXRIRIO.View4.AutoTestAddOnV2
{
    class CAutoTestAddOnV2 : ITV4AddOn
    {
        /// <summary>
        /// Built with two null arguments when the add-on is constructed, so it already exists
        /// before the host calls any setter.
        /// </summary>
        AutoTestAddOnV2Window m_window = new AutoTestAddOnV2Window(null, null);
        Dictionary<string, string> m_otherSettings;

        public string[] args { get; private set; }

        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // A new array is built on each read, but it always wraps the same window instance.
                return new IAddOnWindow[] { m_window };
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                return null;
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
            _ = m_otherSettings;
            m_window.setDatabase(a_database);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_otherSettings = a_otherSettings;
            m_window.SetOtherSetting(m_otherSettings);
        }

        /// <summary>
        /// Does nothing at start.
        /// </summary>
        public void startAddOn()
        {

        }

        public void startAddOnsCompleted()
        {
            // The completion signal is passed on with a null argument.
            m_window.HandleStartAddOnsCompleted(null);
        }

    }
}
