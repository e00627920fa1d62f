using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// The database developer add-on
    /// </summary>
    public class CDatabaseDeveloperAddOn : ITV4AddOn
    {
        private CTreeInfoControl m_treeInfoControl;
        private CParameterInfoControl m_parameterInfoControl;
        private CDevInfoControl m_devInfoControl;

        /// <summary>
        /// Creates a database developer add-on
        /// </summary>
        public CDatabaseDeveloperAddOn()
        {
            // All three panels are created up front, so they exist before setDatabase is called
            // and before the host reads addOnWindows.
            m_treeInfoControl = new CTreeInfoControl();
            m_parameterInfoControl = new CParameterInfoControl();
            m_devInfoControl = new CDevInfoControl();
        }

        /// <summary>
        /// The add-on windows of the add-on
        /// </summary>
        public IList<IAddOnWindow> addOnWindows
        {
            // A new array is built on each read, always in the order tree, parameter, development
            // info; the panel instances themselves are the same ones created in the constructor.
            get { return new IAddOnWindow[] { m_treeInfoControl, m_parameterInfoControl, m_devInfoControl }; }
        }

        /// <summary>
        /// The menu items of the add-on, this add-on doesn't have any items
        /// </summary>
        public IList<IAddOnMenuItem> addOnMenuItems
        {
            // Returns null rather than an empty list, so callers must check for null before
            // iterating.
            get { return null; }
        }

        /// <summary>
        /// The tool bar items of the add-on, this add-on doesn't have any items
        /// </summary>
        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return null; }
        }

        /// <summary>
        /// The list view columns of the add-on, this add-on doesn't have any columns
        /// </summary>
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        /// <summary>
        /// Sets the database of the add-on
        /// </summary>
        /// <param name="a_database">The database that should be used as the data source</param>
        public void setDatabase(IBaseDatabase a_database)
        {
            m_treeInfoControl.setDatabase(a_database);
            m_parameterInfoControl.setDatabase(a_database);
            m_devInfoControl.setDatabase(a_database);
            // The handler is added on every call and never removed here, so calling this again
            // with the same database adds a second subscription and each language change then
            // refreshes the panels twice. A null database throws here, after the three panels have
            // already received it.
            a_database.languageChangedEvent += new EventHandler(a_database_languageChangedEvent);
        }

        /// <summary>
        /// Sets other settings of the add-on
        /// </summary>
        /// <param name="a_otherSettings">The new settings</param>
        public void setOtherSettings(Dictionary<String, String> a_otherSettings)
        {
        }

        /// <summary>
        /// Tells the add-on that it has been added to the GUI
        /// </summary>
        public void startAddOn()
        {
        }

        /// <summary>
        /// Tells the add-on that all add-ons have been started
        /// </summary>
        public void startAddOnsCompleted()
        {
        }

        /// <summary>
        /// Called when the language in the database has been changed
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event arguments</param>
        private void a_database_languageChangedEvent(object sender, EventArgs e)
        {
            // Only the tree and parameter panels are refreshed; the development info panel keeps
            // its content after a language change.
            m_treeInfoControl.updateInfo();
            m_parameterInfoControl.updateInfo();
        }
    }
}
