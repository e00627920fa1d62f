/*
 * Describes an error a step can report, with an optional parent error type that the manager
 * resolves when the step is registered.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public abstract record CTestStepBaseErrorType
{
    public abstract Type ParentType { get; }
    public abstract string UniqueName { get; }
    public abstract string Name { get; }
    public abstract string Description { get; }
}
