namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;

/// <summary>
/// Maps the token kind of a literal to the kind of value it stands for.
/// </summary>
public static class BoolTokenTypeExtensions
{
    /// <summary>
    /// Scalar kinds are followed by their array form in EValueType, so an array is the next value.
    /// Variables, references and code are only known once evaluated.
    /// </summary>
    public static EValueType MapTokenType(this BoolTokenType a_TokenType, bool isArray = false)
    {
        EValueType valueType;
        switch (a_TokenType)
        {
            case BoolTokenType.NUM:
                valueType = EValueType.Number;
                break;
            case BoolTokenType.STR:
            case BoolTokenType.REG:
                valueType = EValueType.String;
                break;
            case BoolTokenType.TRUE:
            case BoolTokenType.FALSE:
                valueType = EValueType.Boolean;
                break;
            case BoolTokenType.NONE:
                valueType = EValueType.NoneType;
                break;
            case BoolTokenType.RANGE:
                return EValueType.NumberRange;
            case BoolTokenType.ARR:
                return EValueType.DynamicArray;
            default:
                valueType = EValueType.Dynamic;
                break;
        }
        return isArray ? valueType + 1 : valueType;
    }
}
