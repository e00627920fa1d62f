/*
 * Supplies the search feature to the host as two toolbar items, a text box and a button, and
 * offers no windows or menu items. The constructor hands the button to the text item, which
 * enables the button and handles its clicks. setDatabase passes the database on to both items, so
 * searching works only after that call.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.SearchAddOn
{
	public class CSearchAddOn : ITV4AddOn
	{
		private CSearchAddOnTextToolbarItem m_toolbarTextItem = new CSearchAddOnTextToolbarItem();
		private CSearchAddOnButtonToolbarItem m_toolbarButtonItem = new CSearchAddOnButtonToolbarItem();

		public CSearchAddOn()
		{
			m_toolbarTextItem.searchAddOnButton = m_toolbarButtonItem;
		}

		#region ITVPAddOn Members

		public IList<IAddOnWindow> addOnWindows
		{
			get { return new IAddOnWindow[0]; }
		}

		public IList<IAddOnMenuItem> addOnMenuItems
		{
			get { return new IAddOnMenuItem[0]; }
		}

		public IList<IAddOnToolBarItem> addOnToolBarItems
		{
			get
			{
				return new IAddOnToolBarItem[] {m_toolbarButtonItem, m_toolbarTextItem};
			}
		}

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get 
            {
                // Unlike the other lists, having no columns is signalled by null rather than by an
                // empty array.
                return null;
            }
        }

        public void setDatabase(IBaseDatabase a_database)
		{
			m_toolbarTextItem.setDatabase(a_database);
			m_toolbarButtonItem.setDatabase(a_database);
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
		
		public int executeNonGUIOperations()
		{
			return 0;
		}

		#endregion
	}
}
