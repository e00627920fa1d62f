namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;

/// <summary>
/// Token kinds of the boolean expression parser; literals first, then brackets, comparisons, logic
/// and keywords.
/// </summary>
public enum BoolTokenType
{
    NUM,
    STR,
    REG,
    NONE,
    VAR,
    /// <summary>
    /// A reference that the ref resolver turns into a value.
    /// </summary>
    REF,
    TRUE,
    FALSE,

    ARR,
    RANGE,

    /// <summary>
    /// Left Paran
    /// </summary>
    LP,

    /// <summary>
    /// Right Paran
    /// </summary>
    RP,

    /// <summary>
    /// Brackets and separator of an array literal.
    /// </summary>
    ARRLB,
    ARRRB,
    ARRSEP,

    GT,
    GTE,
    LT,
    LTE,
    EQ,
    NEQ,

    AND,
    OR,

    BOOL,

    /// <summary>
    /// The keyword "in", which maps to a full range up to four range checks; 
    /// top-> gte, top->lte, bot-> gte, bot->lte (step: left-to-right inclusive)
    /// </summary>
    IN,

    NOT,
    /// <summary>
    /// Code block with its own open and close brackets.
    /// </summary>
    CODE,
    CODELB,
    CODERB
}
