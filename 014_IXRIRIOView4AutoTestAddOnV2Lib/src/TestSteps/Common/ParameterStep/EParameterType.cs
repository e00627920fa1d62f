namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Common.ParameterStep;

/// <summary>
///     Specifies the type of the parameter regarding the input value
/// </summary>
public enum EParameterType
{
    /// <summary>
    /// Select takes a choice from a list; Value takes free input.
    /// </summary>
    Select,
    Value,
    Unknown
}
