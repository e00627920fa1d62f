using System.Collections.Specialized;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Common.ParameterStep;

/// <summary>
///     Interface for accessing the viewmodel representing the parameter being processed
///     in CWatchTestStep in a general manner
/// </summary>
public interface ITestStepparameterExecutionModel
{
    /// <summary>
    /// Notifies when parameter execution models are added or removed.
    /// </summary>
    INotifyCollectionChanged ParameterExecutionModels { get; }
}
