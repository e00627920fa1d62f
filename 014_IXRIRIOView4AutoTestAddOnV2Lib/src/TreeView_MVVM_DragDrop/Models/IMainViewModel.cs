/*
 * Declares two interfaces: one for reading and changing a tree of DataObjectBase nodes and the
 * test files behind them, one for setting search text, selection, options and language. The
 * members have no bodies, so callers rely on whichever class implements them.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models
{
  using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
  using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
  using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

  public interface IMainViewModel
  {
    DataObjectBase GetRoot { get; }

    DataObjectBase GetParentFrom(DataObjectBase a_dob);

    /// <summary>
    /// The parent is passed in along with the child, so a caller usually gets it first from
    /// GetParentFrom.
    /// </summary>
    int GetIndexDataObjectInParent(DataObjectBase a_dobParent, DataObjectBase a_dob);

    CWrapperTestBase CreateAndPrepareWorkingCopyFromOriginal(object a_val);

    CTestLoader GetTestDataFromFile(string a_strFileName);

    IEnumerable<CTestLoader> SelectTestDataFromPath(string a_strInitialDirectory, Type a_typDesired, bool a_multiple);

    DataObjectBase AddTest(string a_Ident, object a_data);

    bool DeleteTest(DataObjectBase a_dob);

    bool SaveTest(DataObjectBase a_dob);

    void DoOpenTestAsync(string a_strFileOpen);

    List<DataObjectBase> EnumRootTests();

    DataObjectBase AddRootTest(CTestLoader a_Loader);

    List<DataObjectBase> RemoveRootTest(DataObjectBase a_dob);

    /// <summary>
    /// The list of root tests taken before the change lets the sync compare old and new. The loader
    /// and statistics arguments default to null, so callers may leave them out.
    /// </summary>
    bool SyncRootTestsToTestExecution(bool a_FlagAddTestToList, List<DataObjectBase> a_listRootTestsBeforeModification, 
                                      CTestLoader a_LoaderViaTestExecution = null, CTimeHelper.Statistics a_timeStat = null);

    MainViewModel.CExecutionStatus GetRunningStatus { get; }

    /// <summary>
    /// The insert index gives the position under the parent where the node is placed.
    /// </summary>
    bool SyncTestDataIfMultiuse(DataObjectBase a_dobParent, int a_iInsertIndex, DataObjectBase a_dob, CTestLoader a_loader);

    bool RenameFile(Guid a_guidIdentTest, string a_strIdentTestExt, string a_OldFileName, string a_NewFileName);

    int CheckAndHandleTheIdentTestChangedFlag();

    string WindowTitle { get; }

    void Update(MainViewModel.UpdateFlags a_flagWhatToDo);

    void UpdateRepetitionInParent4Compatibility(string a_ident);

    TestControlDataObject GetParentTestControlDataObject(string a_ident);

    void DoExcecuteConsistencyCheck();

    void DoZipping(string a_strZipFile, DataObjectBase a_dob);

    bool CheckChangedSubTestsFrom(DataObjectBase a_dob);

    /// <summary>
    /// The extension defaults to ".xml" when a caller gives none.
    /// </summary>
    Dictionary<string, char> CreateBlacklistTestNamesFromPathAndProject(string a_path, string a_extension = ".xml");

    string GetString(string a_strRawText);

    void TranslateControl(System.Windows.FrameworkElement a_element);
  }

  /// <summary>
  /// Kept apart from IMainViewModel, so setup code can see these members without the tree and file
  /// operations.
  /// </summary>
  public interface IMainViewModelInitialize
  {
    void SetSearchText(string a_str);

    void SelectRootTreeNodeFrom(TreeItem a_ti, bool a_Expanded, bool a_WriteExpandProperty = true);

    void SetOptions(Config a_options);

    void SetLanguage(string a_strLanguage);
  }
}
