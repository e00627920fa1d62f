/*
 * Search operations as bit flags so several can combine, e.g. Less | Equal gives 5.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Core.Search;

[Flags]
public enum ESearchOperation
{
    Equal = 1,
    NotEqual = 1 << 1,
    Less = 1 << 2,
    LessOrEqual = 1 << 3,
    Greater = 1 << 4,
    GreaterOrEqual = 1 << 5,
    Contains = 1 << 6,
    NotContains = 1 << 7,
    Regex = 1 << 8,
}
