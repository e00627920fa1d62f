/*
 * Value kinds, mostly in scalar and array pairs, plus NumberRange; NoneType is 0 and therefore the
 * default.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

public enum EValueType
{
    NoneType = 0,
    NoneTypeArray,
    String,
    StringArray,
    Number,
    NumberArray,
    NumberRange,
    Boolean,
    BooleanArray,
    Dynamic,
    DynamicArray,
};
