/*
 * Input kinds a search field can take; Number is 0.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.Core.Search;

public enum ESearchFieldType
{
    Number,
    Text,
    Boolean,
    Select
}
