/*
 * Exposes one user-tree window as this add-on's only contribution. Menu, toolbar and column lists
 * are null, and the database given to setDatabase is passed on to the tree control.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
namespace IXRIRIO.View4.UserTreeAddOn
{
    public class CUserTreeAddOn : ITV4AddOn
    {
        CUserTreeControl m_treeControl = new CUserTreeControl();

        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                // Each call builds a new array, but it always wraps the same control instance
                // created with the add-on.
                return new IAddOnWindow[] { m_treeControl };
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems => null;

        public IList<IAddOnToolBarItem> addOnToolBarItems => null;

        public IList<IAddOnListViewColumn> addOnListViewColumns => null;

        public void setDatabase(IBaseDatabase a_database)
        {
            this.m_treeControl.setDatabase(a_database);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings) { }

        public void startAddOn() { }
        public void startAddOnsCompleted() { }
    }
}
