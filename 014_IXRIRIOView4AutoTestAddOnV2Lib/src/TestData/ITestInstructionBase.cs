using System;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;

/// <summary>
/// Interface derived to access specific elements of the base instruction class.
/// </summary>
public interface ITestInstructionBase
{
    /// <summary>
    /// Shared file and identity data of a test instruction.
    /// </summary>
    string FileName { get; }

    DateTime FileDate { get; }

    string ModulKey { get; }

    string Version { get; }

    Guid Identification { get; }

    /// <summary>
    /// Variables available to expressions, keyed by name.
    /// </summary>
    CVariableDict<Object> VariableDict { get; }
}
