using log4net;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
	public class TestControlDataObject : DataObjectBase
	{
		public TestControlDataObject(IMainViewModel a_instMainViewModel) : base(a_instMainViewModel)
		{
		}
		/// <summary>
		/// This is the special case where we have to scan the list of tests within Test Control
		/// </summary>
		public uint? GetRepetitionInTestList(string a_ident)
		{
			// The first entry with a matching extended ident wins; null means no child with that
			// ident exists.
			var item = Data.ListTests.Value.FirstOrDefault(x => x.IdentTestExt == a_ident);

			if (item != null)
			{
				return item.Ref.TestRepetition;
			}

			return null;
		}
		/// <summary>
		/// This is the special case where we have to scan the list of tests within Test Control
		/// </summary>
		public void SetRepetitionInTestList(string a_ident, uint a_uiRepetition)
		{
			var item = Data.ListTests.Value.FirstOrDefault(x => x.IdentTestExt == a_ident);

			if (item != null)
			{
				item.Ref.TestRepetition = a_uiRepetition;
				// IsChanged is recomputed from a working-to-original comparison, so setting the
				// original repetition value back clears the flag again.
				IsChanged = !IsWorkingAndOriginalEqual();
			}
		}

		/// <summary>
		/// Helperfunction for Consistency Check - we cannot check the repition of the tests within, because the RepetitionChange
		/// event can not be handled in the correct way, because the Test Control Change event will be raised only after the
		/// consistency check of the list of tests within.
		/// </summary>
		public void ChangeNotice(string a_strReasonOfChange)
		{
			// The reason text travels as PropertyName so listeners can tell a repetition change
			// from other data changes.
			this.DoDataChanged(new CTestBase.DataChangedArgs() { PropertyName = a_strReasonOfChange, Data = this.Data.RefWorkingBase });
		}

		/// <summary>
		/// This overriden method solves the problem overriding the cloning for a Test Control within a deep hierarchy of entries in the test list.
		/// </summary>
		public override DataObjectBase Clone()
		{
			// The clone must be a TestControlDataObject, not the base type, so the Data cast and
			// this menu keep working on copies.
			TestControlDataObject Clone = new TestControlDataObject(this.m_instMainViewModel);
			CopyTo(Clone);
			return Clone;
		}

		#region Context menu
		/// <summary>
		/// Helper function that defines the context menu for this entry
		/// </summary>
		public override ContextMenu CreateContextMenu()
		{
			var menu = new ContextMenu { StaysOpen = true, Visibility = Visibility.Visible };
			try
			{
				menu.Tag = this.Data.IdentTestExt;   // Remember ident in tag
			}
			catch
			{
				// The ident getter throws for dummy entries, so a null Tag marks a menu built for
				// one; handlers must not rely on Tag being set.
				menu.Tag = null;	// for dummy tests ext - the property ident throws an exception --> so the ext ident cannot be suceesfully retrieved
			}

			// Dummy entries get only a remove item; every other action assumes a real test file
			// behind the node.
			if (!this.Data.Ref.IsDummy)
            {
				MenuItem mi1, mi2, mi3, mi4;
				if (this.CheckChanged())
				{
					MenuItem mi_save = new MenuItem();
					mi_save.Header = m_instMainViewModel.GetString("strTestControlSave");
					mi_save.Click += mi_SaveTestControl;
					menu.Items.Add(mi_save);
					menu.Items.Add(new Separator());
				}

				// A root test can be renamed, duplicated or removed only while no test runs;
				// nested tests are not restricted this way.
				if (!this.IsRootV2 || !m_instMainViewModel.GetRunningStatus.TestRunning)
				{
					MenuItem mi_rename = new MenuItem();
					mi_rename.Header = m_instMainViewModel.GetString("strTestControlRename");
					mi_rename.Click += mi_renameTestControl;
					menu.Items.Add(mi_rename);
					menu.Items.Add(new Separator());
				}

				if (!this.IsRootV2)
				{
					MenuItem mi_remove = new MenuItem();
					mi_remove.Header = m_instMainViewModel.GetString("strTestControlRemove");
					mi_remove.Click += Mi_delTestControl;
					menu.Items.Add(mi_remove);
					menu.Items.Add(new Separator());
				}
                else
                {
					if (m_instMainViewModel.GetRunningStatus.NoTestRunning)
					{
						MenuItem mi_remove = new MenuItem();
						mi_remove.Header = m_instMainViewModel.GetString("strTestControlRemove");
						mi_remove.Click += Mi_delRootTestControl;
						menu.Items.Add(mi_remove);
						menu.Items.Add(new Separator());
					}
                }

				// Duplicating and archiving work on the saved file, so they are offered only when
				// there are no unsaved changes.
				if (!this.CheckChanged())
				{
					// Duplicate, but only for root test with multiple uses allowed (else the engine does not work correctly)
					MenuItem mi_duplicate = null;
					MenuItem mi_doCompress = null;
					if (!this.IsRootV2 || AutoTestAddOnV2Lib.Utilities.AppHelper.SETTINGS.DATA.Option.AllowMultipleTests)
					{
						// Duplicate, but only for root test with multiple uses allowed (else the engine does not work correctly)
						if (!this.IsRootV2 || !m_instMainViewModel.GetRunningStatus.TestRunning)
						{
							mi_duplicate = new MenuItem();
							mi_duplicate.Header = m_instMainViewModel.GetString("strTestControlDuplicate");
							mi_duplicate.Click += Mi_duplicateTestControlClone_Click;
							// The Tag carries IsRootV2 so the click handler knows whether to open
							// the copy as a new root test or insert it under the parent.
							mi_duplicate.Tag = IsRootV2;
							menu.Items.Add(mi_duplicate);
						}
					}

					// The archive item appears only when nested tests have no unsaved changes
					// either and Left Alt plus E are held while the menu opens.
					if (!CheckChangedExt(true))
					{
						if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.E))
						{
							mi_doCompress = new MenuItem();
							mi_doCompress.Header = m_instMainViewModel.GetString("strTestControlZipping");
							mi_doCompress.Click += Mi_zippingTestControl_Click;
							menu.Items.Add(mi_doCompress);
						}
					}

					// One separator follows the duplicate and archive items only if at least one
					// of them was added, so no empty separator pair appears.
					if (!(mi_duplicate == null && mi_doCompress == null))
					{
						menu.Items.Add(new Separator());
					}
				}

				mi1 = new MenuItem();
				mi1.Header = m_instMainViewModel.GetString("strTestControlImport");
				mi1.Click += mi_addTestControl_Insert;
				menu.Items.Add(mi1);
				mi2 = new MenuItem();
				mi2.Header = m_instMainViewModel.GetString("strTestControlCreate");
				mi2.Click += mi_addTestControl_Create;
				menu.Items.Add(mi2);

				menu.Items.Add(new Separator());

				mi3 = new MenuItem();
				mi3.Header = m_instMainViewModel.GetString("strTestInstructionImport");
				mi3.Click += mi_addTestInstruction_Insert;
				menu.Items.Add(mi3);
				mi4 = new MenuItem();
				mi4.Header = m_instMainViewModel.GetString("strTestInstructionCreate");
				mi4.Click += mi_addTestInstruction_Create;
				menu.Items.Add(mi4);

				AddToContextMenu(menu);

				if (this.IsRootV2)
                {
					// The diagnostic consistency check is offered only on root tests and only
					// while Left Ctrl and Left Shift are held.
					if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) && System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift))
					{
						menu.Items.Add(new Separator());
						menu.Items.Add(new Separator());

						MenuItem mi_debug_consistent = new MenuItem();
						mi_debug_consistent.Header = "CONSISTENCY CHECK (Diagnose)";
						mi_debug_consistent.Click += Mi_doTest_TestControl_Click;
						menu.Items.Add(mi_debug_consistent);
					}
				}
			}
			else
			{
				MenuItem mi_remove = new MenuItem();
				mi_remove.Header = m_instMainViewModel.GetString("strTestRemove");
				mi_remove.Click += Mi_delTestControl;
				menu.Items.Add(mi_remove);
			}
			return menu;
        }
        #endregion

        #region Control data access event handling part

        public CTestControl.CWrapperTestControl Data
		{
			get
			{
				return m_refTest as CTestControl.CWrapperTestControl;
			}
			internal set
			{
				m_refTest = value;

				// A wrapper without a working copy gets one made from the original before change
				// handlers are attached, since DoDataChanged and IsDummy read the working copy.
				if (m_refTest.RefWorkingBase == null)
				{
					m_instMainViewModel.CreateAndPrepareWorkingCopyFromOriginal(m_refTest);
				}

				AddToChangeHandler();

				// Transfer unsaved changes 
				if (m_refTest.RefOriginalBase.DataChanged > 0)
				{
					DoDataChanged(new CTestBase.DataChangedArgs());
				}
				this.IsDummy = (m_refTest.RefWorkingBase as CTestControl).IsDummy;
			}
		}
		#endregion

		#region Context menu events


		void mi_addTestControl_Create(object sender, RoutedEventArgs e)
		{
			string path = System.IO.Path.GetDirectoryName(this.DataRoot.FileName);

			var dlg = new CCreateNew("strCreateNewTest_Control", this.m_instMainViewModel, path, "", true);
			var result = dlg.ShowDialog();

			if (result.HasValue && result.Value)
			{
				try
				{
					// New test controls are always written with the .tc extension; test
					// instructions use .xml.
					string fileName = System.IO.Path.Combine(dlg.SelectedPath, dlg.Name + ".tc");

					// An existing file is never overwritten; the thrown message is shown in the
					// catch below.
					if (System.IO.File.Exists(fileName))
					{
						throw new Exception(m_instMainViewModel.GetString("strCreateFile_Exists").Replace("$FILE$", fileName));
					}

					// create with default teststeps
					var test = CTestControl.CreateNew(fileName, null);
					// The new file is saved first and then loaded through the normal file loader,
					// so the tree holds a fully loaded test rather than the in-memory object.
					test.SaveDataInstance((this.DataRoot.Parent as CTestControl), true);

					// Open new file in place of the old because we will open it standard way of program to apply full load of the test data
					CTestLoader loader = m_instMainViewModel.GetTestDataFromFile(fileName);

					if (loader != null)
					{
						var nd = m_instMainViewModel.AddTest(this.Data.IdentTestExt, loader);
						if (nd != null)
						{
							int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(this, nd);
							// The index is taken after AddTest so the sync copies the new child to
							// the same position in other uses of this test control.
							m_instMainViewModel.SyncTestDataIfMultiuse(this, nIndex, nd, loader);

							// check the ident test changed flag
							m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

							m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
						}

					}
				}
				catch (Exception ex)
				{
					CMessageBox.Show(ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		void mi_addTestControl_Insert(object sender, RoutedEventArgs e)
		{
			var tmpRoot = this.m_instMainViewModel.GetRoot;
			string strAssemblyDir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
			// Without a loaded root the dialog starts from the parent folder of the program
			// directory, because GetDirectoryName is applied to a directory path.
			string strDirProgram = Path.GetDirectoryName(tmpRoot != null ? tmpRoot.DataRoot.FileName : strAssemblyDir);

			foreach (CTestLoader loader in this.m_instMainViewModel.SelectTestDataFromPath(strDirProgram, typeof(CTestControl), true))
			{
				if (loader != null)
				{
					// Loaders with errors are not inserted; only the first error is shown, and the
					// remaining selected files are still processed.
					if (loader.Errors.Count <= 0)
					{
						var nd = m_instMainViewModel.AddTest(this.Data.IdentTestExt, loader);
						if (nd != null)
						{
							int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(this, nd);
							m_instMainViewModel.SyncTestDataIfMultiuse(this, nIndex, nd, loader);

							// check the ident test changed flag
							m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

							m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
						}
					}
					else
					{
						CMessageBox.Show(loader.Errors.First().Text, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		void mi_addTestInstruction_Create(object sender, RoutedEventArgs e)
		{
			string path = System.IO.Path.GetDirectoryName(this.DataRoot.FileName);

			var dlg = new CCreateNew("strCreateNewTest_Instruction", this.m_instMainViewModel, path, "", true);
			var result = dlg.ShowDialog();

			if (result.HasValue && result.Value)
			{
				try
				{
					string fileName = System.IO.Path.Combine(dlg.SelectedPath, dlg.Name + ".xml");

					if (File.Exists(fileName))
					{
						throw new Exception(m_instMainViewModel.GetString("strCreateFile_Exists").Replace("$FILE$", fileName));
					}

					// create with default teststeps
					var test = CTestInstruction.CreateNew(fileName);
					test.SaveDataInstance((this.DataRoot.Parent as CTestControl), true);

					// Open new file in place of the old because we will open it standard way of program to apply full load of the test data
					CTestLoader loader = m_instMainViewModel.GetTestDataFromFile(fileName);

					if (loader != null)
					{
						var nd = m_instMainViewModel.AddTest(this.Data.IdentTestExt, loader);
						if (nd != null)
						{
							// synch newly inserted tests to all tests from which this test was inserted / are still using it                                                         
							int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(this, nd);
							m_instMainViewModel.SyncTestDataIfMultiuse(this, nIndex, nd, loader);

							// check the ident test changed flag
							m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

							// inform all having listeners that data have changed
							m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
						}

					}
				}
				catch (Exception ex)
				{
					CMessageBox.Show(ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Same insertion steps as the import handlers, for loaders chosen elsewhere, for example
		/// by drag and drop.
		/// </summary>
		public void InsertTests(IEnumerable<CTestLoader> loaders)
		{
			foreach (CTestLoader loader in loaders)
			{
				if (loader != null)
				{
					if (loader.Errors.Count <= 0)
					{
						var nd = m_instMainViewModel.AddTest(this.Data.IdentTestExt, loader);
						if (nd != null)
						{
							// synch newly inserted tests to all tests from which this test was inserted / are still using it                                                         
							int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(this, nd);
							m_instMainViewModel.SyncTestDataIfMultiuse(this, nIndex, nd, loader);

							// check the ident test changed flag
							m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

							// inform all having listeners that data have changed
							m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
						}
					}
					else
					{
						CMessageBox.Show(loader.Errors.First().Text, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		void mi_addTestInstruction_Insert(object sender, RoutedEventArgs e)
		{
			var tmpRoot = this.m_instMainViewModel.GetRoot;
			string strAssemblyDir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
			string strDirProgram = Path.GetDirectoryName(tmpRoot != null ? tmpRoot.DataRoot.FileName : strAssemblyDir);

			foreach (CTestLoader loader in this.m_instMainViewModel.SelectTestDataFromPath(strDirProgram, typeof(CTestInstruction), true))
			{
				if (loader != null)
				{
					if (loader.Errors.Count <= 0)
					{
						var nd = m_instMainViewModel.AddTest(this.Data.IdentTestExt, loader);
						if (nd != null)
						{
							// synch newly inserted tests to all tests from which this test was inserted / are still using it                                                         
							int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(this, nd);
							m_instMainViewModel.SyncTestDataIfMultiuse(this, nIndex, nd, loader);

							// check the ident test changed flag
							m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

							// inform all having listeners that data have changed
							m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
						}
					}
					else
					{
						CMessageBox.Show(loader.Errors.First().Text, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		void Mi_delTestControl(object sender, RoutedEventArgs e)
		{
			// Parent and index are read before DeleteTest, because after deletion this node is no
			// longer found in its parent.
			var parent = m_instMainViewModel.GetParentFrom(this);
			var index = m_instMainViewModel.GetIndexDataObjectInParent(parent, this);

			if (m_instMainViewModel.DeleteTest(this))
			{
				// Passing null as the loader tells the sync step to remove the entry at this index
				// in every other use of the parent.
				m_instMainViewModel.SyncTestDataIfMultiuse(parent, index, this, null);
				m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
			}
		}
		async void Mi_delRootTestControl(object sender, RoutedEventArgs e)
		{
			// For a root test control, we must handle the TestExecution object!
			await Task.Delay(250);
			// The root list is taken before removal so SyncRootTestsToTestExecution can compare
			// the old set with the new one.
			var oldTests = m_instMainViewModel.EnumRootTests();
			m_instMainViewModel.RemoveRootTest(this);
			m_instMainViewModel.SyncRootTestsToTestExecution(true, oldTests);
		}
		

		void mi_renameTestControl(object sender, RoutedEventArgs e)
		{
			string oldFile = this.Data.FileName;
			// Renaming needs the file on disk; if it is missing the click does nothing.
			if (System.IO.File.Exists(oldFile))
			{
				var dlg = new CRenameTest("strTestControlRename", this.m_instMainViewModel, System.IO.Path.GetDirectoryName(oldFile), System.IO.Path.GetFileNameWithoutExtension(oldFile), System.IO.Path.GetExtension(oldFile));
				var result = dlg.ShowDialog();

				if (result.HasValue && result.Value)
				{
					try
					{
						// The old extension is kept, so the rename dialog changes only folder and
						// name.
						string newFile = System.IO.Path.Combine(dlg.SelectedPath, dlg.Name + System.IO.Path.GetExtension(oldFile));
						m_instMainViewModel.RenameFile(Data.Identification, Data.IdentTestExt, oldFile, newFile);
					}
					catch (Exception ex)
					{
						Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
					}
				}
			}
		}

		void mi_SaveTestControl(object sender, RoutedEventArgs e)
		{
			m_instMainViewModel.SaveTest(this);
		}

		void Mi_duplicateTestControlClone_Click(object sender, RoutedEventArgs e)
		{
			var menuItem = sender as MenuItem;
			{
				string strSourceFile = this.Data.FileName;

				if (System.IO.File.Exists(strSourceFile))
				{
					string strPath = System.IO.Path.GetDirectoryName(strSourceFile);
					// The suggested copy name is the source name with _COPY appended, for example
					// Main.tc becomes Main_COPY.tc.
					string strNameDest = System.IO.Path.GetFileNameWithoutExtension(strSourceFile) + "_COPY";

					var dlg = new CCreateNew("strCreateDuplicateTest_Control", this.m_instMainViewModel, strPath, strNameDest, false);
					var result = dlg.ShowDialog();

					if (result.HasValue && result.Value)
					{
						try
						{
							string strDestFile = System.IO.Path.Combine(dlg.SelectedPath, dlg.Name + System.IO.Path.GetExtension(strSourceFile));

							if (System.IO.File.Exists(strDestFile))
							{
								throw new Exception(m_instMainViewModel.GetString("strCreateFile_Exists").Replace("$FILE$", strDestFile));
							}

							// File.Copy throws if the target appears between the check above and
							// this call; the catch reports it like the other errors.
							System.IO.File.Copy(strSourceFile, strDestFile);

							// open also root dupplicated tests if this item is for a root test
							// for insertion of TestControl into another then refresh of the list is necessary! This will be done.
							if (menuItem != null && menuItem.Tag != null && menuItem.Tag is bool && (bool)menuItem.Tag)
							{
								m_instMainViewModel.DoOpenTestAsync(strDestFile);
								return;
							}

							CTestLoader loader = m_instMainViewModel.GetTestDataFromFile(strDestFile) as CTestLoader;
							if (loader != null)
							{
								if (loader.Errors.Count <= 0)
								{
									// For a non-root entry the copy goes into the parent test
									// control, so the parent found here is expected to be a
									// TestControlDataObject.
									TestControlDataObject treeView = m_instMainViewModel.GetParentFrom(this) as TestControlDataObject;

									var nd = m_instMainViewModel.AddTest(treeView.Data.IdentTestExt, loader);
									if (nd != null)
									{
										// synch newly inserted tests to all tests from which this test was inserted / are still using it                                                         
										int nIndex = m_instMainViewModel.GetIndexDataObjectInParent(treeView, nd);
										m_instMainViewModel.SyncTestDataIfMultiuse(treeView, nIndex, nd, loader);

										// check the changed ident test changed flag
										m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();

										// inform all having listeners that data have changed
										m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
										return;
									}
								}
								// Reached when the loader reports errors or AddTest returns null;
								// the copied file stays on disk in both cases.
								throw new Exception(m_instMainViewModel.GetString("strTestControlDuplicate_Msg1"));
							}
							else
							{
								throw new Exception(m_instMainViewModel.GetString("strCanInsertLoadedTestFiles_unkown"));
							}
						}
						catch (Exception ex)
						{
							Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
						}
					}
				}
      }
    }
    void Mi_zippingTestControl_Click(object sender, RoutedEventArgs e)
    {
      string strSourceFile = this.Data.FileName;

      if (System.IO.File.Exists(strSourceFile))
      {
        DateTime dt_Now = DateTime.Now;

        // The archive folder under My Documents is created on first use.
        string strPathDestination = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "AutoTestAddOnV2\\ZIP-Archive");
        if (!Directory.Exists(strPathDestination))
        {
          Directory.CreateDirectory(strPathDestination);
        }
        string strPath = strPathDestination;
        // The archive name gets a local timestamp, for example Main.tc at 14:05:09 on 3 March 2024
        // becomes Main_20240303_140509.
        string strNameDest = System.IO.Path.GetFileNameWithoutExtension(strSourceFile) + "_" + dt_Now.Year.ToString("D4") + dt_Now.Month.ToString("D2") + dt_Now.Day.ToString("D2") + "_" + dt_Now.Hour.ToString("D2") + dt_Now.Minute.ToString("D2") + dt_Now.Second.ToString("D2");

        var dlg = new CCreateNew("strCreateZippingTest_Control", this.m_instMainViewModel, strPath, strNameDest, true);
        var result = dlg.ShowDialog();

        if (result.HasValue && result.Value)
        {
          try
          {
            // The chosen name always gets the .zip extension.
            string strDestFile = System.IO.Path.Combine(dlg.SelectedPath, dlg.Name + ".zip");

            if (System.IO.File.Exists(strDestFile))
            {
              throw new Exception(m_instMainViewModel.GetString("strCreateFile_Exists").Replace("$FILE$", strDestFile));
            }

            this.m_instMainViewModel.DoZipping(strDestFile, this);
          }
          catch (Exception ex)
          {
            Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
          }

        }
      }
    }

    /// <summary>
    /// This performs the consistency check of the current test control.
    /// </summary>
    void Mi_doTest_TestControl_Click(object sender, RoutedEventArgs e)
    {
      this.m_instMainViewModel.DoExcecuteConsistencyCheck();
    }

    #endregion Context menu events       
  }
}
