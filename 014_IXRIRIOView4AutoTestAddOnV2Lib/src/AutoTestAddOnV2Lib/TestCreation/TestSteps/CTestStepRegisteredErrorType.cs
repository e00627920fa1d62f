/*
 * Concrete error type that copies the values of a step's declared error type and links to its
 * resolved parent, forming the chains the manager builds during registration. As a record, its
 * equality compares these property values, Parent included.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.TestSteps;

public record CTestStepRegisteredErrorType : CTestStepBaseErrorType
{
    public CTestStepBaseErrorType? Parent { get; }
    public override Type ParentType { get; }
    public override string UniqueName { get; }
    public override string Name { get; }
    public override string Description { get; }

    public CTestStepRegisteredErrorType(CTestStepBaseErrorType a_ErrorType, CTestStepBaseErrorType? a_Parent = null)
    {
        Parent = a_Parent;
        ParentType = a_ErrorType.ParentType;
        UniqueName = a_ErrorType.UniqueName;
        Name = a_ErrorType.Name;
        Description = a_ErrorType.Description;
    }
}
