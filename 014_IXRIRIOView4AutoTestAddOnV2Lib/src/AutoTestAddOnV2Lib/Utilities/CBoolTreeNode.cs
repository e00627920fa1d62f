using System.Collections;
using System.Globalization;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// One node of the parse tree of a bool expression: an operator with its two operands, or a value
/// (number, string, array, range, variable, reference or code) with the value it evaluated to.
/// </summary>
public class CBoolTreeNode : IDisposable
{
    /// <summary>
    /// What ParsedValue holds: the raw text of one token, the tokens of an array or a range.
    /// </summary>
    public enum EParsedValueType
    {
        Value,
        TokenArray,
        Range
    }

    public CBoolTreeNode(int a_TokenIndex, BoolTokenType a_TokenType)
    {
        TokenIndex = a_TokenIndex;
        TokenType = a_TokenType;
    }

    /// <summary>
    /// Position of the node's token in the expression.
    /// </summary>
    public int TokenIndex { get; }

    public BoolTokenType TokenType { get; set; }

    public CBoolTreeNode Left { get; set; }

    public CBoolTreeNode Right { get; set; }

    /// <summary>
    /// Index applied to the node's value, e.g. the 2 of "var[2]".
    /// </summary>
    public CBoolTreeNode Indexer { get; set; }

    public bool Negated { get; set; }

    public string RawValue { get; set; }

    public object ParsedValue { get; set; }

    public EParsedValueType ParsedValueType
    {
        get
        {
            if (ParsedValue is List<CBoolTokenizer.CBoolToken>)
            {
                return EParsedValueType.TokenArray;
            }
            return ParsedValue is CRange ? EParsedValueType.Range : EParsedValueType.Value;
        }
    }

    public EValueType ValueType { get; set; }

    public object ValueEvaluated { get; set; }

    /// <summary>
    /// Compiled code of a "{{ ... }}" block.
    /// </summary>
    public CEvaluateStatement EvaluateStatement { get; set; }

    /// <summary>
    /// Result of the last evaluation of an operator node.
    /// </summary>
    public bool? Result { get; set; }

    /// <summary>
    /// The expression below this node with each value shown as it was last evaluated, e.g.
    /// "(12.5 &gt; 10) and ("on" == "on")"; references are named through the resolver.
    /// </summary>
    public string ExpressionWithEvaluatedValues(IRefResolver a_RefResolver = null)
    {
        string text;
        if (Left == null && Right == null)
        {
            text = valueText(a_RefResolver);
        }
        else
        {
            string left = Left?.ExpressionWithEvaluatedValues(a_RefResolver) ?? "";
            string right = Right?.ExpressionWithEvaluatedValues(a_RefResolver) ?? "";
            text = TokenType == BoolTokenType.BOOL ? right : "(" + left + " " + operatorText() + " " + right + ")";
        }
        return Negated ? "not " + text : text;
    }

    private string valueText(IRefResolver a_RefResolver)
    {
        object value = ValueEvaluated;
        if (value == null)
        {
            if (TokenType == BoolTokenType.REF && a_RefResolver != null && RawValue != null)
            {
                return a_RefResolver.ResolveName(RawValue);
            }
            return RawValue ?? "None";
        }
        return formatValue(value);
    }

    private static string formatValue(object a_Value)
    {
        switch (a_Value)
        {
            case string str:
                return "\"" + str + "\"";
            case bool b:
                return b ? "True" : "False";
            case IFormattable formattable:
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            case IEnumerable enumerable:
                return "[" + string.Join(", ", enumerable.Cast<object>().Select(formatValue)) + "]";
            default:
                return a_Value.ToString();
        }
    }

    private string operatorText()
    {
        switch (TokenType)
        {
            case BoolTokenType.GT: return ">";
            case BoolTokenType.GTE: return ">=";
            case BoolTokenType.LT: return "<";
            case BoolTokenType.LTE: return "<=";
            case BoolTokenType.EQ: return "==";
            case BoolTokenType.NEQ: return "!=";
            case BoolTokenType.AND: return "and";
            case BoolTokenType.OR: return "or";
            case BoolTokenType.IN: return "in";
            default: return TokenType.ToString();
        }
    }

    /// <summary>
    /// Releases the subtree: the children, the indexer and the compiled code are let go.
    /// </summary>
    public void Dispose()
    {
        Left?.Dispose();
        Right?.Dispose();
        Indexer?.Dispose();
        Left = null;
        Right = null;
        Indexer = null;
        EvaluateStatement = null;
        ValueEvaluated = null;
    }

    public override string ToString()
    {
        return TokenType + " '" + RawValue + "' at " + TokenIndex;
    }
}
