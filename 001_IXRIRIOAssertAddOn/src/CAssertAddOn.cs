/*
 * Checks assertion terms loaded from an XML file against the application's tree and flashes the
 * tree nodes they link to. setDatabase subscribes to application change events and watches the
 * assert file, so a data change or a file edit reruns the check. loadAssertFile rebuilds the link
 * resolver and the terms from the file's _LINKS, _LANGUAGE and _ASSERTS tables. checkAsserts marks
 * the nodes of failing terms red for errors or yellow for warnings, adds their ancestors, and
 * sends the two lists under two separate GUIDs. setOtherSettings has to run before setDatabase,
 * because it supplies the AssertFile key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonAddOn.FileWatcher;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.AssertAddOn
{
	public class CAssertAddOn : ITV4AddOn
	{
		private List<CAssertTerm> m_asserts = new List<CAssertTerm>();

		/// <summary>
		/// Warnings and errors are flashed under separate identifiers, each created once per
		/// instance.
		/// </summary>
		internal Guid flashGUIDWarning { get; private set; } = Guid.NewGuid();

		internal Guid flashGUIDError { get; private set; } = Guid.NewGuid();

		private IBaseDatabase m_database;

		private IApplicationRemoteControl m_applicationRemoteControl;

		private CLinkResolver m_linkResolver;

		private CFileWatcher m_fileWatcher;

		private string m_strFileName;

		private Dictionary<string, string> m_otherSettings;

		public IList<IAddOnWindow> addOnWindows => new IAddOnWindow[0];

		public IList<IAddOnMenuItem> addOnMenuItems => new IAddOnMenuItem[0];

		public IList<IAddOnToolBarItem> addOnToolBarItems => new IAddOnToolBarItem[0];

		public IList<IAddOnListViewColumn> addOnListViewColumns => new IAddOnListViewColumn[0];

		public void setDatabase(IBaseDatabase a_database)
		{
			m_database = a_database;
			m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
			m_applicationRemoteControl.allChangedEvent += delegate
			{
				checkAsserts();
			};
			m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += delegate
			{
				checkAsserts();
			};
			m_applicationRemoteControl.versionChangedEvent += delegate
			{
				checkAsserts();
			};
			// Needs setOtherSettings to have supplied an AssertFile entry first; the file name is
			// taken relative to the module directory.
			string a_strAssertFile = m_otherSettings["AssertFile"];
			m_strFileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, a_strAssertFile);
			// The file is read once before the watcher exists, and later edits reload it through
			// the fileChanged handler.
			loadAssertFile();
			m_fileWatcher = new CFileWatcher(m_strFileName);
			m_fileWatcher.fileChanged += delegate
			{
				loadAssertFile();
			};
		}

		private void loadAssertFile()
		{
			try
			{
				CTurboDataSet cTurboDataSet = new CTurboDataSet();
				cTurboDataSet.readXml(m_strFileName);
				CLinksTable a_linksTable = new CLinksTable(cTurboDataSet.getTable("_LINKS"));
				m_linkResolver = new CLinkResolver(m_database, a_linksTable);
				CBaseLanguageResourceManager rm = new CBaseLanguageResourceManager(cTurboDataSet.getTable("_LANGUAGE"));
				m_database.languageChangedEvent += delegate
				{
					rm.setLanguage(m_database.language);
				};
				// Sets the current language now; the handler above follows later language changes.
				rm.setLanguage(m_database.language);
				CBaseValueResolver valueResolver = new CBaseValueResolver(rm, m_linkResolver);
				CTurboDataTable cTurboDataTable = cTurboDataSet.getTable("_ASSERTS");
				// The list is cleared only after the file and its tables have been read, so a read
				// failure before this point keeps the previous terms.
				m_asserts.Clear();
				for (int i = 0; i < cTurboDataTable.rowCount; i++)
				{
					m_asserts.Add(new CAssertTerm(cTurboDataTable, i, valueResolver));
				}
				checkAsserts();
			}
			catch (Exception ex)
			{
				// Load errors are shown in a dialog instead of reaching the caller or the file
				// watcher's event.
				CHandledExceptionDlg.show(ex);
			}
		}

		public void setOtherSettings(Dictionary<string, string> a_otherSettings)
		{
			m_otherSettings = a_otherSettings;
		}

		public void startAddOn()
		{
		}

		/// <summary>
		/// Check all asserts.
		/// </summary>
		private void checkAsserts()
		{
			List<CFlashInfo> listWarning = new List<CFlashInfo>();
			List<CFlashInfo> listError = new List<CFlashInfo>();
			foreach (CAssertTerm wrongAssert in from a in m_asserts
												where !a.assertTrue()
												select a)
			{
				if (wrongAssert.type == CAssertTerm.assertType.Error)
				{
					listError.AddRange(from tn in wrongAssert.getAssertTreeNodes(m_linkResolver)
										select new CFlashInfo(tn) { color = "Red", toolTip = wrongAssert.message });
				}
				else
				{
					listWarning.AddRange(from tn in wrongAssert.getAssertTreeNodes(m_linkResolver)
											select new CFlashInfo(tn) { color = "Yellow", toolTip = wrongAssert.message });
				}
			}
			addAllParents(listWarning, "Yellow");
			addAllParents(listError, "Red");
			// A node in both lists keeps only its red entry, and this includes added ancestors, so
			// a parent of both an error node and a warning node shows red.
			listWarning = listWarning.Where(fi => !listError.Any(f => f.treeNode == fi.treeNode)).ToList();
			m_applicationRemoteControl.flashTreeNodes(listWarning, flashGUIDWarning);
			m_applicationRemoteControl.flashTreeNodes(listError, flashGUIDError);
		}

		/// <summary>
		/// Add all the parents of each flashinfo in a_list
		/// </summary>
		private void addAllParents(List<CFlashInfo> a_list, string a_strColor)
		{
			// The set holds each ancestor once even when several flagged nodes share it; for a
			// flagged node C under A and B, both B and A are added.
			HashSet<IBaseTreeNode> hashSet = new HashSet<IBaseTreeNode>();
			foreach (CFlashInfo item in a_list)
			{
				IBaseTreeNode iBaseTreeNode = item.treeNode;
				while (iBaseTreeNode.parentTreeNode != null)
				{
					iBaseTreeNode = iBaseTreeNode.parentTreeNode;
					if (!hashSet.Contains(iBaseTreeNode))
					{
						hashSet.Add(iBaseTreeNode);
					}
				}
			}
			// Ancestor entries use the colour name as their tooltip, not an assert message.
			a_list.AddRange(from tn in hashSet
							select new CFlashInfo(tn) { color = a_strColor, toolTip = a_strColor });
		}

		public void startAddOnsCompleted()
		{
			// The first check runs once all add-ons have started.
			checkAsserts();
		}
	}
}
