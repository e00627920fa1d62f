/*
 * Declares the view-model contract for one row of the execution log tree and the model contract
 * the tree list uses to build its nodes. Each row view model wraps a CLogEntryBase, exposes
 * display strings, expansion and detail state, commands and child view models, and is disposable.
 * The tree model supplies a parent's children, answers HasChildren, creates TreeNode view models,
 * filters nodes and raises FilterChanged.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Model;

public interface ITestLogTreeListViewModel : IDisposable
{
    CLogEntryBase                    LogEntry          { get; }
    bool                             IsExpanded        { get; set; }
    bool                             HasDetail         { get; set; }
    bool                             ShowDetail        { get; set; }
    string                           Name              { get; }
    string                           Expected          { get; }
    string                           Actual            { get; }
    string                           Title             { get; }
    string                           Message           { get; }
    ELogLevel                        LogLevel          { get; }
    string                           Timestamp         { get; }
    TreeNode                         ParentNode        { get; }
    TreeNode                         TreeNode          { get; set; }
    List<ITestLogTreeListViewModel>  ChildrenViewModels { get; }
    ETestLogEntryType                TestLogEntryType  { get; }
    System.Windows.Input.ICommand    DisplayParameter  { get; set; }
    System.Windows.Input.ICommand    EditParameter     { get; set; }
    System.Windows.Controls.UserControl DetailView     { get; }
    int                                 MinWidth       { get; set; }
    System.Windows.Controls.UserControl createDetailView();

    /// <summary>
    /// Nested enum naming what a row stands for, with implicit values from TestControl = 0 to
    /// LogEntry = 4.
    /// </summary>
    public enum ETestLogEntryType
    {
        TestControl,
        Test,
        TestStep,
        Parameter,
        LogEntry
    }
}

/// <summary>
///     Treeview with create/destroy node functionality
///     This is the MODEL part of "custom treeview" 
/// </summary>
public interface ITreeModel
{
    System.Collections.IEnumerable GetChildren(TreeList tree, object parent);
    bool HasChildren(object parent);
    TreeNode createTreeNodeViewModel(TreeList tree, object tag, TreeNode parent);
    /// <summary>
    /// Takes an object rather than a TreeNode, so implementations must test or cast the type
    /// themselves.
    /// </summary>
    bool Filter(object treeNode);

    event System.EventHandler FilterChanged;
}
