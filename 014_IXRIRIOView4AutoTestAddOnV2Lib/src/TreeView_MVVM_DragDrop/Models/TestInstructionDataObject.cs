/*
 * Tree node for a test instruction in the drag-and-drop test tree. It wraps a
 * CWrapperTestInstruction held in the base field m_refTest. The node builds its context menu from
 * its state, namely unsaved changes and whether it sits at root level. Its menu handlers delegate
 * to the main view model to save the test, rename its file, remove it, or copy its file and insert
 * the copy into the parent. Removal and duplication then sync multiuse trees and call Update with
 * ChangeFlag. Setting Data ensures a working copy exists and hooks change tracking.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
    public class TestInstructionDataObject : DataObjectBase
    {
        #region Construction

        public TestInstructionDataObject(IMainViewModel a_instMainViewModel) : base(a_instMainViewModel) { }

        /// <summary>
        /// The copy shares this node's main view model, and CopyTo fills in the rest of this node's
        /// state.
        /// </summary>
        public override DataObjectBase Clone()
        {
            var instClone = new TestInstructionDataObject(m_instMainViewModel);

            CopyTo(instClone);

            return instClone;
        }

        #endregion Construction

        #region Implementation

        /// <summary>
        /// Menu order is an optional Save plus separator, then Rename, a separator and Remove. A
        /// non-root node without changes then also gets a separator and Duplicate. AddToContextMenu
        /// appends last. For example, a non-root node with no changes shows Rename, separator,
        /// Remove, separator, Duplicate.
        /// </summary>
        public override ContextMenu CreateContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu()
            {
                StaysOpen = true,
                Visibility = Visibility.Visible,
            };

            // When m_refTest is not a CWrapperTestInstruction, Data is null and reading
            // IdentTestExt throws, so the Tag falls back to null.
            try
            {
                contextMenu.Tag = Data.IdentTestExt;
            }
            catch
            {
                contextMenu.Tag = null;
            }

            // Save is offered only while CheckChanged reports unsaved edits.
            if (CheckChanged())
            {
                var saveTest = new MenuItem();
                saveTest.Click += mi_SaveTestControl;
                saveTest.Header = m_instMainViewModel.GetString("strTestInstructionSave");

                contextMenu.Items.Add(saveTest);
                contextMenu.Items.Add(new Separator());
            }

            // This item opens the rename dialog.
            MenuItem resetTestCell = new MenuItem();
            resetTestCell.Header = m_instMainViewModel.GetString("strTestInstructionRename");
            resetTestCell.Click += mi_renameTestInstruction;

            contextMenu.Items.Add(resetTestCell);

            // Allow removal of the InstructionTest if it is not the first
            if (!IsRootV2)
            {
                contextMenu.Items.Add(new Separator());
                var removeTestControl = new MenuItem();
                removeTestControl.Header = m_instMainViewModel.GetString("strTestInstructionRemove");
                removeTestControl.Click += Mi_delTest;

                contextMenu.Items.Add(removeTestControl);
                // Duplicate copies the file on disk, so it is offered only when there are no
                // unsaved edits that the copy would miss.
                if (!CheckChanged())
                {
                    contextMenu.Items.Add(new Separator());
                    var duplicateTestControlClone = new MenuItem();
                    duplicateTestControlClone.Header = m_instMainViewModel.GetString("strTestInstructionDuplicate");
                    duplicateTestControlClone.Click += Mi_duplicateTestControlClone_Click;
                    contextMenu.Items.Add(duplicateTestControlClone);
                }
            }
            // Allow removal of the test instructions of the root level
            else
            {
                // Root-level nodes get a Remove entry wired to mi_delRootTest instead of
                // Mi_delTest, and no Duplicate entry.
                contextMenu.Items.Add(new Separator());
                var removeTestControl = new MenuItem();
                removeTestControl.Header = m_instMainViewModel.GetString("strTestInstructionRemove");
                removeTestControl.Click += mi_delRootTest;

                contextMenu.Items.Add(removeTestControl);
            }

            AddToContextMenu(contextMenu);

            return contextMenu;
        }


        /// <summary>
        /// The getter yields null when m_refTest holds another type.
        /// </summary>
        public CWrapperTestInstruction Data
        {
            get => m_refTest as CWrapperTestInstruction;
            // Value must not be null, because RefWorkingBase is read at once. The working copy is
            // made before change tracking is hooked and the existing change count is checked.
            internal set
            {
                m_refTest = value;

                if (m_refTest.RefWorkingBase == null)
                {
                    m_instMainViewModel.CreateAndPrepareWorkingCopyFromOriginal(m_refTest);
                }

                AddToChangeHandler();

                // check if the test is already loaded and the data changed
                if (m_refTest.RefOriginalBase.DataChanged > 0)
                {
                    // A test that is already loaded with changes raises the working-data change
                    // once, so this node reflects edits made before it was attached.
                    OnWorkingDataChanged(new CTestBase.DataChangedArgs());
                }
               
            }
        }

        #endregion Implementation

        #region Events

        /// <summary>
        /// Parent and index are read before DeleteTest so the multiuse sync receives the position
        /// the node held. The null argument tells the sync there is no replacement. Nothing else
        /// happens when DeleteTest returns false.
        /// </summary>
        private void Mi_delTest(object sender, RoutedEventArgs e)
        {

            var instParent = m_instMainViewModel.GetParentFrom(this);

            var nIndex = m_instMainViewModel.GetIndexDataObjectInParent(instParent, this);

           if(m_instMainViewModel.DeleteTest(this))
            {

                // Sync with multiuse trees
                m_instMainViewModel.SyncTestDataIfMultiuse(instParent, nIndex, this, null);


                m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
                
            }

        }

        /// <summary>
        /// async void, so the handler returns to WPF at the delay and finishes the removal
        /// afterwards.
        /// </summary>
        private async void mi_delRootTest(object sender, RoutedEventArgs e)
        {
            // We need to update the displayed multiuse message box after the removal is visible to the user
            await Task.Delay(250);

            // Collect Root testControls before update
            List<DataObjectBase> RootListBeforeUpdate = m_instMainViewModel.EnumRootTests();

            // The root list snapshot above is taken before this removal, so the sync can compare
            // the old root set with the new one.
            m_instMainViewModel.RemoveRootTest(this);

            m_instMainViewModel.SyncRootTestsToTestExecution(true, RootListBeforeUpdate, null, null);
        }

        /// <summary>
        /// Saving is left entirely to the main view model.
        /// </summary>
        private void mi_SaveTestControl(object sender, RoutedEventArgs e)
        {
            m_instMainViewModel.SaveTest(this);
        }

        /// <summary>
        /// The current path is split into directory, name and extension for the dialog. ShowDialog
        /// returns a nullable bool, and only true continues. The target keeps the old extension, so
        /// with folder "D:\Tests" and name "b", "C:\T\a.xml" becomes "D:\Tests\b.xml".
        /// </summary>
        private void mi_renameTestInstruction(object sender, RoutedEventArgs e)
        {
            string strOldFullPath = Data.FileName;
            var rename = new CRenameTest("strTestControlRename",
                                                       m_instMainViewModel,
                                                       Path.GetDirectoryName(strOldFullPath),
                                                       Path.GetFileNameWithoutExtension(strOldFullPath),
                                                       Path.GetExtension(strOldFullPath));

            var bResult = rename.ShowDialog();
            if (bResult != null && bResult.Value)
            {
                try
                {
                    var strTargetPath = Path.Combine(rename.SelectedPath, rename.Name + Path.GetExtension(strOldFullPath));
                    m_instMainViewModel.RenameFile(Data.Identification, Data.IdentTestExt, strOldFullPath, strTargetPath);
                }
                catch (Exception Ex)
                {
                    // Any failure from path building or RenameFile is shown as a warning box
                    // instead of propagating.
                    Xceed.Wpf.Toolkit.MessageBox.Show(Ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

        }

        /// <summary>
        /// Nothing happens unless the current file exists. The dialog proposes the same folder and
        /// the name with "_COPY" appended, so "Check.xml" suggests "Check_COPY".
        /// </summary>
        private void Mi_duplicateTestControlClone_Click(object sender, RoutedEventArgs e)
        {
            string strCurrentFile = Data.FileName;
            if (File.Exists(strCurrentFile))
            {
                string strDir = Path.GetDirectoryName(strCurrentFile);
                string strNewFileName = Path.GetFileNameWithoutExtension(strCurrentFile) + "_COPY";
                var create = new CCreateNew("strCreateDuplicateTest_Instruction", m_instMainViewModel, strDir, strNewFileName, true);
                var bResult = create.ShowDialog();
                if (bResult != null && bResult.Value)
                {
                    try
                    {
                        var strTestFilePath = Path.Combine(create.SelectedPath, create.Name + Path.GetExtension(strCurrentFile));

                        // An existing target is never overwritten. The thrown message, with $FILE$
                        // replaced by the path, is caught below and shown as a warning.
                        if (File.Exists(strTestFilePath))
                        {
                            throw new Exception(m_instMainViewModel.GetString("strCreateFile_Exists").Replace("$FILE$", strTestFilePath));
                        }

                        // Copy file
                        File.Copy(strCurrentFile, strTestFilePath);

                        // Load the new file
                        var instTest = m_instMainViewModel.GetTestDataFromFile(strTestFilePath);

                        // If the copy cannot be loaded cleanly, the handler returns without adding
                        // a node, and the copied file stays on disk.
                        if (instTest == null || instTest.Errors.Count > 0)
                        {
                            return;
                        }

                        // If the parent is not a TestControlDataObject, this is null and the next
                        // line throws, which ends in the warning box below.
                        var instparentControl = m_instMainViewModel.GetParentFrom(this) as TestControlDataObject;

                        // Add new item after current element in view.
                        var instDataObject = m_instMainViewModel.AddTest(instparentControl.Data.IdentTestExt, instTest);

                        if (instDataObject != null)
                        {
                            var lParent = instparentControl;
                            // The index is looked up after AddTest so the sync uses the new node's
                            // actual position in the parent.
                            var nIndex = m_instMainViewModel.GetIndexDataObjectInParent(lParent, instDataObject);

                            // Sync with multiuse trees
                            m_instMainViewModel.SyncTestDataIfMultiuse(lParent, nIndex, instDataObject, instTest);

                            // The identity-change flag is handled before Update refreshes the
                            // change state.
                            m_instMainViewModel.CheckAndHandleTheIdentTestChangedFlag();
                            m_instMainViewModel.Update(MainViewModel.UpdateFlags.ChangeFlag);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Ex.Message, m_instMainViewModel.GetString("strAutoTestAddOnWindowV2Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
        }
        #endregion // Events

        #region TestNodes

        /// <summary>
        /// These three handlers set the inherited DefStartStop marker to None, Stop or Start.
        /// </summary>
        private void Mi_delTestNode(object sender, RoutedEventArgs e)
        {
            DefStartStop = StateStartStop.None;
        }

        private void Mi_addTestStopNode(object sender, RoutedEventArgs e)
        {
            DefStartStop = StateStartStop.Stop;
        }

        private void Mi_addTestStartNode(object sender, RoutedEventArgs e)
        {
            DefStartStop = StateStartStop.Start;
        }

        #endregion // TestNodes


    }
}
