/*
 * Extends the test environment provider with a list of failed objects and a settable result text
 * for success.
 */
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib;

internal interface ITestEnvironmentProvider_PLUS : ITestEnvironmentProvider
{
    List<CFailedObject> failedObjects { get; }
    
    string                           TestResultOnSuccess { get; set; }
}
