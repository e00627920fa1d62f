/*
 * Preview-side view model that holds the step definition and its execution model, so preview
 * bindings can reach run state; subclasses raise change notifications through the two helpers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public class CTestStepBasePreviewViewModel : INotifyPropertyChanged
{
    public CTestStepBase TestStepBase { get; init; }
    public CTestStepBaseExecutionModel ExecutionModelBase { get; init; }

    public CTestStepBasePreviewViewModel(CTestStepBase a_TestStepBase, CTestStepBaseExecutionModel a_ExecutionModel)
    {
        TestStepBase = a_TestStepBase;
        ExecutionModelBase = a_ExecutionModel;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) 
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    
    /// <summary>
    /// Reports the given value, not this instance, as the event sender; the value may be null.
    /// </summary>
    protected void OnPropertyValueChanged(object? value, [CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(propertyName));
}
