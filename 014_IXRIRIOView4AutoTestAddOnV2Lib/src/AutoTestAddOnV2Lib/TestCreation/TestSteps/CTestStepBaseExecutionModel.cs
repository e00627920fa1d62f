/*
 * Run-time state of one step instance: it pairs the step definition with its edit-time model,
 * collects log entries in an observable collection, and holds a status and start and end times for
 * subclasses to change. Property changes are reported through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public class CTestStepBaseExecutionModel : CManagedTurboDataTable, INotifyPropertyChanged
{
    /// <summary>
    /// Fixed to the base class name, so every subclass reports this same table name unless it
    /// overrides it again.
    /// </summary>
    public override string TableName => nameof(CTestStepBaseExecutionModel);

    #region Attributes
    
    public CTestStepBase TestStepBase { get; init; }
    public CTestStepBaseModel TestStepModelBase { get; init; }
    public FullyObservableCollection<CLogEntryBase> LogEntries { get; init; }
    
    protected EExecutionStatus m_status = EExecutionStatus.NoState;
    /// <summary>
    /// Both times stay at DateTime.MinValue until a subclass assigns them; nothing in this class
    /// changes them.
    /// </summary>
    protected DateTime m_StartDateTime = DateTime.MinValue;
    protected DateTime m_EndDateTime = DateTime.MinValue;

    #endregion
    
    #region Constructors

    public CTestStepBaseExecutionModel(CTestStepBase a_TestStepBase, CTestStepBaseModel a_TestStepModelBase)
    {
        TestStepBase = a_TestStepBase;
        TestStepModelBase = a_TestStepModelBase;
        LogEntries = new FullyObservableCollection<CLogEntryBase>();
    }

    #endregion

    /// <summary>
    /// A new run state of the same step and model, with a copy of the log entries.
    /// </summary>
    public override object Clone()
    {
        CTestStepBaseExecutionModel clone = (CTestStepBaseExecutionModel)MemberwiseClone();
        // MemberwiseClone also copies the event delegate, so clearing it keeps handlers bound to
        // the original from firing for the clone.
        clone.PropertyChanged = null;
        return clone;
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;
    
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) 
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    
    /// <summary>
    /// Unlike OnPropertyChanged, this passes the given value as the event sender instead of this
    /// instance.
    /// </summary>
    protected void OnPropertyValueChanged(object value, [CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(propertyName));
}
