/*
 * Pairs a boxed value with the EValueType tag that classifies it.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser
{
    public record struct RBoolVariable(object Value, EValueType ValueType);
}
