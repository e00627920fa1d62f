/*
 * Puts one tree-control window into the host's add-on interface and adds no menu, toolbar or
 * list-view column items. Its only real work is passing the database on to that control.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	public class CCommonTreeAddOn : ITV4AddOn
	{
		private CCommonTreeControl m_treeControl = new CCommonTreeControl();
		public IList<IAddOnWindow> addOnWindows
		{
			get
			{
				// A new one-element array is built on each read, but it always wraps the same
				// control instance that was created with this object.
				return new IAddOnWindow[1]
				{
					m_treeControl
				};
			}
		}

		public IList<IAddOnMenuItem> addOnMenuItems => null;

		public IList<IAddOnToolBarItem> addOnToolBarItems => null;

		public IList<IAddOnListViewColumn> addOnListViewColumns => null;

		public void setDatabase(IBaseDatabase a_database)
		{
			m_treeControl.setDatabase(a_database);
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
	}
}
