/*
 * Turns a boolean expression string into a binary tree and evaluates that tree to a bool against a
 * variable dictionary. Parse runs the tokenizer and then builds the tree by recursive descent:
 * parseExpression handles or, parseAndTerm handles and, parseCondition handles not, parentheses
 * and comparisons, and parseTerminal handles values, ranges, arrays, indexers and code blocks.
 * Evaluate calls Parse, which does nothing more once a tree exists, then may call applyValues to
 * store each value node's resolved value. Finally evaluateRecursive combines those stored values
 * bottom-up through comparers. Errors gathers messages from every stage and is cleared only when a
 * real parse starts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using System.Reflection;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.CBoolTokenizer;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer;
using IXRIRIO.TroFileManager;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate;
using System.Text.RegularExpressions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    /// <summary>
    /// Parses a Expression into a binary expression tree. What variables are used in the Expression has to be decided
    /// before the <code>Parse</code> function is called. The tree is then computed when the <code>Evaluate</code> function
    /// is called, using a dictionary of variable names and their values. This class supports dynamically updated variable
    /// values which are automatically retrieved while the tree is being evaluated.
    /// </summary>
    public class CBoolParser : IDisposable
    {
        /// <summary>
        /// Thrown by the parsing and value-application steps. Most throw sites also add the same
        /// message to Errors first, which is why Parse checks for duplicates before adding a caught
        /// message.
        /// </summary>
        public class BoolParseException : Exception
        {
            public BoolParseException() : base()
            {
            }

            public BoolParseException(string message) : base(message)
            {
            }

            public BoolParseException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        /// <summary>
        /// A shared cursor over the token list. Every parse method consumes tokens strictly in
        /// order through Next, and decides what to do next by peeking, so the call order of the
        /// parse methods decides which token each one sees.
        /// </summary>
        private CBoolTokenizer tokenizer;
        /// <summary>
        /// Holds the top node of the tree. It stays null when parsing fails, when the expression is
        /// empty, or after Dispose.
        /// </summary>
        private CBoolTreeNode root;
        /// <summary>
        /// Set once a parse finishes without an exception. Together with a non-null root, it makes
        /// later Parse calls return at once.
        /// </summary>
        private bool m_isParsed;

        /// <summary>
        /// Returns the parameter as CBaseParameter, or null when it is some other IBaseParameter
        /// implementation.
        /// </summary>
        public static Object? MapDataModelType(IBaseParameter baseParameter)
        {
            return baseParameter as CBaseParameter;
        }

        public CBoolTreeNode Root { get => root; private set => root = value; }
        public bool IsParsed => m_isParsed;
        /// <summary>
        /// The expression text exactly as it was given. Parse compares it with "" to decide whether
        /// there is anything to parse; it does not ask the tokenizer.
        /// </summary>
        public string CompiledStatement { get; }
        /// <summary>
        /// Collects parse, value-application and code-evaluation messages. Only a fresh parse
        /// clears it, so messages from evaluation calls accumulate after a cached parse.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Builds its own tokenizer from the expression. Nothing is tokenized until Tokenize or
        /// Parse is called.
        /// </summary>
        public CBoolParser(string a_Expression)
        {
            CompiledStatement = a_Expression;
            tokenizer = new CBoolTokenizer(a_Expression);
        }

        /// <summary>
        /// Lets the caller supply the tokenizer. CompiledStatement still comes from a_Expression,
        /// and only that value is used for the empty-expression check in Parse.
        /// </summary>
        public CBoolParser(string a_Expression, CBoolTokenizer a_Tokenizer)
        {
            CompiledStatement = a_Expression;
            tokenizer = a_Tokenizer;
        }

        /// <summary>
        /// Tokenizes without building a tree. This is enough for GetVariables, GetReferences and
        /// GetCode, which read the tokenizer's token list directly.
        /// </summary>
        public void Tokenize()
        {
            tokenizer.Tokenize();
        }

        public bool Parse(CVariableDict<object> a_VariableDict)
        {
            // Cached result. A parsed tree is reused no matter which dictionary is passed now, so
            // the variable-existence checks in parseTerminal are not repeated.
            if (m_isParsed && root != null)
            {
                return true;
            }

            // Clear state from any earlier failed attempt, so that Errors and root reflect only
            // this attempt.
            Errors.Clear();
            root = null;

            try
            {
                tokenizer.Tokenize();
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Message);
                // Still false on a first attempt, because m_isParsed has not been set yet.
                return m_isParsed;
            }

            try
            {
                // An empty expression counts as parsed with a null root. Evaluate then throws for
                // it, and ToFormattedString returns "".
                root = CompiledStatement != "" ? parseExpression(a_VariableDict) : null;
                m_isParsed = true;
                return m_isParsed;
            }
            catch (Exception ex)
            {
                // parseCondition and parseTerminal often add the message before throwing, so the
                // check keeps each message from appearing twice.
                if (!Errors.Contains(ex.Message))
                {
                    Errors.Add(ex.Message);
                }
                return m_isParsed;
            }
        }

        /// <summary>
        /// Returns the raw token strings of one token type, in token order. Duplicates are kept, so
        /// a variable used twice appears twice.
        /// </summary>
        public IEnumerable<string> GetTokenType(BoolTokenType a_TokenType)
        {
            return tokenizer.Tokens
                .Where(token => token.TokenType == a_TokenType)
                .Select(token => token.TokenString);
        }

        /// <summary>
        /// True when the expression contains any VAR, REF or CODE token, that is, any value that
        /// must be looked up or run instead of being read from the text.
        /// </summary>
        public bool HasComputedValues()
        {
            return GetVariables().Any() || GetReferences().Any() || GetCode().Any();
        }

        public IEnumerable<string> GetVariables()
        {
            return GetTokenType(BoolTokenType.VAR);
        }

        public IEnumerable<string> GetReferences()
        {
            return GetTokenType(BoolTokenType.REF);
        }

        public IEnumerable<string> GetCode()
        {
            return GetTokenType(BoolTokenType.CODE);
        }

        // <Expression> -> <AndTerm> or <Expression> | <AndTerm>
        // i.e. And/Or have lower precedence than less/more signs
        // All tokens are to be read in the correct order!!! i.e. token_n & token_n+1 are parsed before token_n+2 etc.
        private CBoolTreeNode parseExpression(CVariableDict<Object> a_VariableDict)
        {
            // The first operand of the or-chain. Because each operand comes from parseAndTerm, and
            // binds tighter than or.
            CBoolTreeNode equationRoot = parseAndTerm(a_VariableDict);

            // Builds a left-leaning chain. For "a or b or c" the result is OR(OR(a, b), c), so or
            // is left-associative.
            while (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.OR)
            {
                CBoolTokenizer.CBoolToken operatorToken = tokenizer.Next();
                CBoolTreeNode equationLeft = parseAndTerm(a_VariableDict);
                // The node takes the operator token's index, so messages and formatting can refer
                // back to the operator's position.
                equationRoot = new CBoolTreeNode(operatorToken.Index, operatorToken.TokenType)
                {
                    Left = equationRoot,
                    Right = equationLeft
                };
            }

            return equationRoot;
        }

        // <AndTerm> -> <Condition> and <AndTerm> | <Condition>
        private CBoolTreeNode parseAndTerm(CVariableDict<Object> a_VariableDict)
        {
            // The same left-leaning loop as parseExpression, one precedence level down. "x and y
            // or z" becomes OR(AND(x, y), z), because this loop stops at the or token.
            CBoolTreeNode leftExpressionRoot = parseCondition(a_VariableDict);

            while (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.AND)
            {
                CBoolTokenizer.CBoolToken operatorToken = tokenizer.Next();
                CBoolTreeNode rightExpression = parseCondition(a_VariableDict);
                leftExpressionRoot = new CBoolTreeNode(operatorToken.Index, operatorToken.TokenType)
                {
                    Left = leftExpressionRoot,
                    Right = rightExpression
                };
            }

            return leftExpressionRoot;
        }

        /// <summary>
        /// Builds one condition node, which is never a bare value. A parenthesised group returns
        /// its inner tree, a leading operator such as "&gt; 5" gets an implicit left operand, "x
        /// &gt; 5" gets a comparison node, and a lone value becomes a BOOL node.
        /// </summary>
        private CBoolTreeNode parseCondition(CVariableDict<Object> a_VariableDict)
        {
            bool isNegated = false;

            // Only one leading not is taken here, and it toggles isNegated, which is applied to
            // whichever node this method returns.
            if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.NOT)
            {
                isNegated = !isNegated;
                tokenizer.Next();
            }

            // Parentheses restart at the lowest precedence level, so "(a or b) and c" parses the
            // or first.
            if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.LP)
            {
                tokenizer.Next();
                CBoolTreeNode node = parseExpression(a_VariableDict);

                if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.RP)
                {
                    tokenizer.Next();
                    // XOR keeps negation already inside the group. For "not (not x)", the inner
                    // node is already negated and this flips it back.
                    node.Negated ^= isNegated;
                    return node;
                }

                // Reached when the group is not followed by ')'. The message is added to Errors
                // here and the exception carries the same text.
                string error = "Closing ')' expected, got " + tokenizer.Next().TokenString;
                Errors.Add(error);
                throw new BoolParseException(error);
            }
            else if (tokenizer.NextTokenTypeIsBoolOperator)
            {
                // Operator-first form. For "> 5" the tree becomes GT(value, 5), where value is a
                // VAR node that reads the variable named "value" from the dictionary when values
                // are applied.
                var operationToken = tokenizer.Next();
                var node = new CBoolTreeNode(operationToken.Index, operationToken.TokenType);
                // This implicit VAR node is built directly rather than through parseTerminal, so
                // its existence check in the dictionary waits until evaluateTokens runs at apply
                // time.
                var left = new CBoolTreeNode(operationToken.Index, BoolTokenType.VAR)
                {
                    ValueType = EValueType.Dynamic,
                    RawValue = "value",
                    ParsedValue = "value",
                };
                var right = parseTerminal(a_VariableDict);

                node.Left = left;
                node.Right = right;
                node.Negated = isNegated;

                return node;
            }
            else
            {
                // Left operand of an ordinary comparison, or the whole condition if no operator
                // follows.
                var terminalRoot = parseTerminal(a_VariableDict);

                // A not between the value and the operator, as in "x not in [1,2]", toggles the
                // negation of the comparison node built below.
                if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.NOT && tokenizer.HasNext &&
                tokenizer.PeekTokenType == BoolTokenType.NOT)
                {
                    isNegated = !isNegated;
                    tokenizer.Next();
                }

                // With an operator, for example "x in [1,2]", the terminal becomes the left side
                // and the next terminal becomes the right side.
                if (tokenizer.NextTokenTypeIsBoolOperator)
                {
                    var operationToken = tokenizer.Next();
                    var node = new CBoolTreeNode(operationToken.Index, operationToken.TokenType);
                    var right = parseTerminal(a_VariableDict);
                    node.Left = terminalRoot;
                    node.Right = right;
                    node.Negated = isNegated;

                    return node;
                }

                // A lone value such as "[1,2,3]", "1..5" or a regex token is compared with the
                // implicit "value" variable. evaluateRecursive's BOOL case turns this into
                // membership, regex match or equality, depending on the right node's token type.
                var boolEqNode = new CBoolTreeNode(terminalRoot.TokenIndex, BoolTokenType.BOOL);
                var varNode = new CBoolTreeNode(terminalRoot.TokenIndex, BoolTokenType.VAR)
                {
                    ValueType = EValueType.Dynamic,
                    RawValue = "value",
                    ParsedValue = "value",
                };

                boolEqNode.Left = varNode;
                boolEqNode.Right = terminalRoot;
                boolEqNode.Negated = isNegated;

                return boolEqNode;
            }
        }

        // NUM | STR | VAR | REF | CODE
        private CBoolTreeNode parseTerminal(CVariableDict<Object> a_VariableDict)
        {
            // Consumes exactly one terminal. A value type may be followed by a range tail or an
            // indexer, and both are folded into the same node.
            if (tokenizer.HasNext)
            {
                // The type is read before Next() moves the cursor, and every branch below tests
                // this saved type.
                var peekTokenType = tokenizer.PeekTokenType;
                var nextToken = tokenizer.Next();

                if (CBoolTokenizer.TokenIsValueType(peekTokenType))
                {
                    CBoolTreeNode node = new CBoolTreeNode(nextToken.Index, nextToken.TokenType);
                    node.RawValue = nextToken.TokenString;
                    // The value type starts out from the token type and is overwritten later by
                    // applyValuesRecursive once the real value is known.
                    node.ValueType = node.TokenType.MapTokenType();

                    // Named variables must exist in the dictionary or one of its parents at parse
                    // time. Because parsed trees are cached, this is checked only on the first
                    // successful parse.
                    if (peekTokenType == BoolTokenType.VAR && !a_VariableDict.ContainsKeyOrParents(node.RawValue))
                    {
                        throw new BoolParseException("Variable '" + node.RawValue + "' is not defined");
                    }

                    // Range form "min..max". For "1..5" the node becomes a RANGE with a CRange
                    // built from the tokens 1 and 5, and RawValue "1..5". The bounds are checked
                    // to be numbers only when values are applied.
                    if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.RANGE)
                    {
                        var rangeToken = tokenizer.Next().TokenString;
                        if (rangeToken != "..")
                        {
                            throw new BoolParseException("Invalid range syntax. Expected \"..\" got " + rangeToken);
                        }

                        var maxRangeToken = tokenizer.Next();
                        node.ParsedValue = new CRange(nextToken, maxRangeToken);
                        node.RawValue = nextToken.TokenString + rangeToken + maxRangeToken.TokenString;
                        node.TokenType = BoolTokenType.RANGE;
                        node.ValueType = EValueType.NumberRange;
                    }

                    // Indexer form "name[i]". The index is parsed recursively as its own terminal
                    // and stored in Indexer instead of in Left or Right, so the binary traversals
                    // do not visit it.
                    if (tokenizer.HasNext && tokenizer.PeekTokenType == BoolTokenType.ARRLB)
                    {
                        tokenizer.Next();
                        node.Indexer = parseTerminal(a_VariableDict);

                        if (!tokenizer.HasNext || tokenizer.PeekTokenType != BoolTokenType.ARRRB)
                        {
                            throw new BoolParseException($"Expected closing indexer \"]\", " +
                                $"got {tokenizer.PeekNextToken}");
                        }

                        tokenizer.Next();
                    }

                    return node;
                }
                else if (peekTokenType == BoolTokenType.ARRLB)
                {
                    // Array Parsing

                    CBoolTreeNode arrayNode = new CBoolTreeNode(nextToken.Index, BoolTokenType.ARR);

                    // Toggles after every token, so positions alternate value, separator, value.
                    // In "[1,2]" the tokens 1 , 2 pass, while "[1 2]" fails on the second token
                    // because a ',' was expected there.
                    bool isValueSeparator = false;
                    List<CBoolTokenizer.CBoolToken> valueTokens = new List<CBoolTokenizer.CBoolToken>();

                    var tokenStrBuilder = new StringBuilder("[");

                    while (tokenizer.HasNext && tokenizer.PeekTokenType != BoolTokenType.ARRRB)
                    {
                        CBoolTokenizer.CBoolToken token = tokenizer.Next();

                        if (isValueSeparator && token.TokenType != BoolTokenType.ARRSEP)
                        {
                            throw new BoolParseException("Expected value separator ',', got " + token.TokenString);
                        }

                        isValueSeparator = !isValueSeparator;

                        valueTokens.Add(token);
                        tokenStrBuilder.Append(token.TokenString);
                    }

                    // The loop also ends when tokens run out, so this check separates a proper ']'
                    // from an unterminated array.
                    if (!tokenizer.HasNext || tokenizer.PeekTokenType != BoolTokenType.ARRRB)
                    {
                        throw new BoolParseException($"Expected closing bracket ']', got " +
                            $"{(!tokenizer.HasNext ? (object)"''" : tokenizer.Next())}");
                    }

                    tokenizer.Next();

                    // Only the value tokens are kept. For "[1,2,3]" ParsedValue is the three NUM
                    // tokens, while RawValue keeps the text with commas.
                    arrayNode.ParsedValue = valueTokens.Where(t => t.TokenType != BoolTokenType.ARRSEP).ToList();

                    // Empty array []
                    if (valueTokens.Count == 0)
                    {
                        arrayNode.RawValue = "[]";
                        arrayNode.TokenType = BoolTokenType.ARR;
                        arrayNode.ValueType = EValueType.DynamicArray;
                        return arrayNode;
                    }

                    tokenStrBuilder.Append("]");
                    arrayNode.RawValue = tokenStrBuilder.ToString();

                    var firstTokenType = valueTokens.First().TokenType;

                    // A uniform array takes its elements' token type. "[1,2]" becomes a node with
                    // token type NUM and an array value type, so later code sees the element type,
                    // not ARR. A mixed array such as "[1,'a']" stays ARR with DynamicArray.
                    if (valueTokens.All(token => token.TokenType == firstTokenType))
                    {
                        arrayNode.TokenType = firstTokenType;
                        arrayNode.ValueType = firstTokenType.MapTokenType(isArray: true);
                        return arrayNode;
                    }
                    else
                    {
                        arrayNode.TokenType = BoolTokenType.ARR;
                        arrayNode.ValueType = EValueType.DynamicArray;
                        return arrayNode;
                    }
                }
                else if (peekTokenType == BoolTokenType.CODE)
                {
                    // Code block. Outer whitespace and a leading "{{" and a trailing "}}" are
                    // removed if present, so "{{ x + 1 }}" gives ParsedValue "x + 1".
                    CBoolTreeNode node = new CBoolTreeNode(nextToken.Index, BoolTokenType.CODE);
                    string trimmedCode = nextToken.TokenString.Trim();

                    int lwrRemove = 0;
                    int upRemove = 0;

                    if (trimmedCode.StartsWith("{{"))
                        lwrRemove = 2;

                    if (trimmedCode.EndsWith("}}"))
                        upRemove = 2;

                    node.ParsedValue = trimmedCode.Substring(lwrRemove, trimmedCode.Length - lwrRemove - upRemove).Trim();

                    try
                    {
                        // The statement object is built once here, with the parse-time dictionary,
                        // and is run later by applyValuesRecursive. A construction failure is
                        // recorded and then rethrown, which aborts the parse.
                        node.EvaluateStatement = new CEvaluateStatement((string)(node.ParsedValue ?? ""), a_VariableDict);
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(ex.Message);
                        throw;
                    }

                    // The value type of the code is only known once it has been evaluated
                    node.ValueType = EValueType.Dynamic;
                    return node;
                }
                else
                {
                    // Any other token, such as an operator or ')' where a value belongs, ends the
                    // parse with this message.
                    string error =  "Expected NUM (e.g. 12.20), STR (e.g. \"Test\", VAR (e.g. any variable name like " +
                        $"\"var_1\") or REF (e.g. &0x09001230), but got {nextToken}";
                    Errors.Add(error);
                    throw new BoolParseException(error);
                }
            }

            // Reached only when there are no tokens left, for example in "x >", where the operator
            // has nothing on its right.
            string error2 = "Missing Expression after " + tokenizer.Current + ": Expected NUM (e.g. 12.20), STR (e.g. \"Test\"," +
                " VAR (e.g. any variable name like \"var_1\") or REF (e.g. &0x09001230)";
            Errors.Add(error2);
            throw new BoolParseException(error2);
        }

        // Evaluate and apply values to tree nodes, so we won't have to do API calls
        // later when calling evaluate
        private void applyValues(CVariableDict<Object> a_VariableDict, IRefResolver? a_RefResolver = null)
        {
            // Nothing to do for an empty expression or an unparsed tree.
            if (root == null)
            {
                return;
            }

            applyValuesRecursive(root, a_VariableDict, a_RefResolver);
        }

        /// <summary>
        /// Pre-order walk that resolves every value and code node and stores the result in
        /// ValueEvaluated and ValueType. evaluateRecursive later only reads those stored results.
        /// Operator nodes are passed through to their children unchanged.
        /// </summary>
        private void applyValuesRecursive(CBoolTreeNode a_TreeNode,
            CVariableDict<Object> a_VariableDict, IRefResolver? a_RefResolver = null)
        {
            if (a_TreeNode == null)
            {
                return;
            }

            if (CBoolTokenizer.TokenIsValueType(a_TreeNode.TokenType))
            {

                List<CBoolToken> valueTokens;

                // Groups the node's tokens so that a scalar, an array and a range all go through
                // the same evaluateTokens call.
                if (a_TreeNode.ParsedValueType == CBoolTreeNode.EParsedValueType.TokenArray)
                {
                    valueTokens = a_TreeNode.ParsedValue as List<CBoolToken>;
                }
                else if (a_TreeNode.ParsedValueType == CBoolTreeNode.EParsedValueType.Range)
                {
                    valueTokens = new List<CBoolToken>() {
                        ((CRange)a_TreeNode.ParsedValue).MinRange,
                        ((CRange)a_TreeNode.ParsedValue).MaxRange
                    };
                }
                else
                {
                    // A single value is rebuilt as a token from its raw text, because the original
                    // token object is not kept on the node.
                    valueTokens = new List<CBoolToken>() { new CBoolToken(a_TreeNode.TokenType,
                        a_TreeNode.RawValue ?? "", a_TreeNode.TokenIndex) };
                }

                var evalResult = evaluateTokens(valueTokens, a_VariableDict, a_RefResolver);
                var evaluatedValue = evalResult.evaluatedValue;
                var valueType = evalResult.valueType;

                // Both range bounds must end up numeric. Bounds from plain numbers come back as
                // double and time-style numbers as int, so "1..5" stores 1.0 and 5.0. The node's
                // evaluated value is the CRange itself rather than the list.
                if (a_TreeNode.ParsedValueType == CBoolTreeNode.EParsedValueType.Range)
                {
                    if (evaluatedValue is List<object> rangeValues && rangeValues.Count == 2 &&
                        rangeValues.All(v_ => v_ is Double || v_ is int))
                    {
                        ((CRange)a_TreeNode.ParsedValue).MinRangeEvaluated = Convert.ToDouble(rangeValues[0]);
                        ((CRange)a_TreeNode.ParsedValue).MaxRangeEvaluated = Convert.ToDouble(rangeValues[1]);
                    }
                    else
                    {
                        throw new BoolParseException($"Invalid Range; Min and Max Range must evaluate to a number. Got {evaluatedValue}");
                    }

                    a_TreeNode.ValueEvaluated = a_TreeNode.ParsedValue;
                    a_TreeNode.ValueType = EValueType.NumberRange;
                }
                else
                {
                    a_TreeNode.ValueEvaluated = evaluatedValue;
                    a_TreeNode.ValueType = valueType;
                }

                // The index expression is resolved first, then applied to the already-resolved
                // collection, so "arr[1]" stores the element and not the list.
                if (a_TreeNode.Indexer != null)
                {
                    applyValuesRecursive(a_TreeNode.Indexer, a_VariableDict, a_RefResolver);
                    var collType = a_TreeNode.ValueEvaluated?.GetType();
                    var index = a_TreeNode.Indexer.ValueEvaluated;

                    if (index == null)
                    {
                        throw new BoolParseException($"Invalid index: {index} for tree node {a_TreeNode}");
                    }

                    // Looks for a property named Item that takes a single int, which is how C#
                    // exposes an int indexer, and calls it. A double index such as 1.0 becomes 1
                    // through Convert.ToInt32.
                    var props = collType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                    bool foundIndexer = false;

                    if (props.Length > 0)
                    {
                        foreach (var prop in props)
                        {
                            if (prop.Name == "Item")
                            {
                                var parameters = prop.GetIndexParameters();
                                // [int] && [object.GetType() = Int32]
                                if (parameters.Length == 1 && parameters[0].ParameterType == typeof(int))
                                {
                                    // The index value is converted to int so that it matches the
                                    // int parameter at invoke time.
                                    a_TreeNode.ValueEvaluated = prop.GetValue(a_TreeNode.ValueEvaluated, new object[] { Convert.ToInt32(index) });
                                    foundIndexer = true;
                                }
                            }
                        }
                    }

                    // Collections without an int indexer, for example a dictionary keyed by
                    // string, are rejected here.
                    if (!foundIndexer)
                    {
                        throw new BoolParseException($"No indexer found for type: {collType.Name}, tree node {a_TreeNode}");
                    }
                }
            }
            else if (a_TreeNode.TokenType == BoolTokenType.CODE)
            {
                // A failing code block does not stop the walk. The message goes to Errors and the
                // node holds -1, and evaluation then compares against -1.
                try
                {
                    a_TreeNode.ValueEvaluated = a_TreeNode.EvaluateStatement?.Evaluate(a_VariableDict, a_RefResolver);
                    // The value type of the code is only known once it has been evaluated
                    a_TreeNode.ValueType = EValueType.Dynamic;
                }
                catch (Exception ex)
                {
                    Errors.Add(ex.Message);
                    a_TreeNode.ValueEvaluated = -1;
                    // The value type of the code is only known once it has been evaluated
                    a_TreeNode.ValueType = EValueType.Dynamic;
                }
            }

            // Children are visited after the node itself. Value nodes normally have no Left or
            // Right, so this mainly walks the operator nodes.
            if (a_TreeNode.Left != null)
            {
                applyValuesRecursive(a_TreeNode.Left, a_VariableDict, a_RefResolver);
            }

            if (a_TreeNode.Right != null)
            {
                applyValuesRecursive(a_TreeNode.Right, a_VariableDict, a_RefResolver);
            }
        }

        /// <summary>
        /// Converts value tokens into runtime values. It returns the single value for one token, or
        /// a List&lt;object&gt; for several tokens, along with the value type derived from the
        /// first token's type.
        /// </summary>
        private (object evaluatedValue, EValueType valueType) evaluateTokens(List<CBoolToken> a_BoolTokens,
            CVariableDict<Object> a_VariableDict, IRefResolver? a_RefResolver = null)
        {
            // Turns a time-style number token into whole seconds. It drops the first five and the
            // last character, then splits "days.hh:mm:ss". For example, "1.02:03:04" gives 86400 +
            // 7200 + 180 + 4 = 93784.
            static int parseTime(string dateStr, int index)
            {
                dateStr = dateStr.Trim().Substring(5, dateStr.Length - 6);

                var splitTime = dateStr.Split('.');

                if (splitTime.Length != 2)
                {
                    throw new ArgumentException("Invalid date string format.");
                }

                if (!int.TryParse(splitTime[0], out int days))
                {
                    throw new ArgumentException("Invalid days format.");
                }

                var hms = splitTime[1].Split(':');
                if (hms.Length != 3)
                {
                    throw new ArgumentException("Invalid time format.");
                }

                if (!int.TryParse(hms[0], out int hours) ||
                    !int.TryParse(hms[1], out int minutes) ||
                    !int.TryParse(hms[2], out int seconds))
                {
                    throw new ArgumentException("Invalid time format.");
                }

                return days * 24 * 60 * 60 + hours * 60 * 60 + minutes * 60 + seconds;
            }

            // Parsing uses the invariant culture, so "12.20" is 12.2 on every system locale. A
            // failure is recorded in Errors and thrown.
            double validateNumberToken(string value, int index)
            {
                if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
                {
                    string errorMessage = $"Error parsing number token {value} at index {index}";
                    Errors.Add(errorMessage);
                    throw new BoolParseException(errorMessage);
                }

                return number;
            }

            bool validateBoolToken(string value, int index)
            {
                if (!bool.TryParse(value, out bool boolValue))
                {
                    string errorMessage = $"Error parsing boolean token {value} at index {index}";
                    Errors.Add(errorMessage);
                    throw new BoolParseException(errorMessage);
                }

                return boolValue;
            }

            // No tokens, as for an empty token array, resolves to a null marker of type NoneType
            // rather than to null.
            if (a_BoolTokens.Count == 0)
            {
                return (new CNullType(), EValueType.NoneType);
            }

            var evaluatedTokens = new List<object>(a_BoolTokens.Count);

            foreach (var token in a_BoolTokens)
            {
                if (token.TokenString == null || token.TokenType == BoolTokenType.NONE)
                {
                    evaluatedTokens.Add(new CNullType());
                }
                else if (token.TokenType == BoolTokenType.TRUE || token.TokenType == BoolTokenType.FALSE)
                {
                    evaluatedTokens.Add(validateBoolToken(token.TokenString, token.Index));
                }
                else if (token.TokenType == BoolTokenType.NUM)
                {
                    // Number tokens that match the tokenizer's time pattern become int seconds,
                    // and all other numbers become double.
                    if (Regex.IsMatch(token.TokenString, CBoolTokenizer.rxTime))
                    {
                        evaluatedTokens.Add(parseTime(token.TokenString, token.Index));
                    }
                    else
                    {
                        evaluatedTokens.Add(validateNumberToken(token.TokenString, token.Index));
                    }
                }
                else if (token.TokenType == BoolTokenType.STR)
                {
                    // Trim "" or '' from string
                    evaluatedTokens.Add(token.TokenString.StartsWith("'") ? token.TokenString.Trim('\'') : token.TokenString.Trim('\"'));
                }
                else if (token.TokenType == BoolTokenType.REG)
                {
                    evaluatedTokens.Add(token.TokenString);
                }
                else if (token.TokenType == BoolTokenType.VAR)
                {
                    // Variables are checked again here because implicit "value" nodes and any
                    // dictionary passed at evaluation time were not covered by the parse-time
                    // check.
                    if (!a_VariableDict.ContainsKeyOrParents(token.TokenString))
                    {
                        string errorMessage = "Missing variable: " + token.TokenString;
                        Errors.Add(errorMessage);
                        throw new BoolParseException(errorMessage);
                    }

                    evaluatedTokens.Add(a_VariableDict[token.TokenString]);
                }
                else if (token.TokenType == BoolTokenType.REF && a_RefResolver != null)
                {
                    // References are resolved only when values are applied, through the
                    // caller-supplied resolver. Without a resolver, the next branch throws.
                    var resolvedValue = a_RefResolver.Resolve(token.TokenString);
                    evaluatedTokens.Add(resolvedValue);
                }
                else if (token.TokenType == BoolTokenType.REF && a_RefResolver == null)
                {
                    throw new BoolParseException($"Reference {token.TokenString} at index {token.Index} " +
                        $"found, but no reference resolver was provided");
                }
                else if (token.TokenType == BoolTokenType.RANGE)
                {
                    // Ranges are evaluated through their min and max tokens, so a range token
                    // is never passed through to evaluateTokens()
                    throw new NotImplementedException("Range should not be evaluated, only the min and max values");
                }
                else if (token.TokenType == BoolTokenType.ARR)
                {
                    throw new BoolParseException($"Nested arrays are not allowed (at index {token.Index}");
                }
                else
                {
                    throw new BoolParseException($"Invalid Token Type {token.TokenType} for token at " +
                        $"index {token.Index}");
                }
            }

            // If it's an array, the value type follows the first TokenType
            var firstTokenType = a_BoolTokens.First().TokenType;
            // A single token gives a scalar type and several tokens give an array type. For [1,2]
            // that is the NUM array type, and for [1,'a'] the check below changes it to
            // DynamicArray.
            var evaluatedValueType = firstTokenType.MapTokenType(isArray: evaluatedTokens.Count > 1);

            if (evaluatedTokens.Count > 1 && !a_BoolTokens.All(token => token.TokenType == firstTokenType))
            {
                // If not all the tokens match, then we are not dealing with an array of ints, an array of strings etc.
                evaluatedValueType = EValueType.DynamicArray;
            }

            // One token returns the bare value, not a one-element list. This is why scalars and
            // ranges take different paths in the caller.
            if (evaluatedTokens.Count == 1)
            {
                return (evaluatedTokens.First(), evaluatedValueType);
            }

            return (evaluatedTokens, evaluatedValueType);
        }

        /// <summary>
        /// Evaluates the parsed Expression
        /// </summary>
        /// <param name="a_VariableDict"> Dictionary containing variables and their data for evaluation</param>
        /// <param name="a_RefResolver"> Resolver for references. (Optional)</param>
        /// <param name="a_ApplyValues"> Whether or not to apply the raw tokens with evaluated values</param>
        /// <returns> <code>true</code> if the Expression evaluates to true, <code>false</code> otherwise </returns>
        public bool Evaluate(CVariableDict<Object> a_VariableDict, IRefResolver? a_RefResolver = null,
            bool a_ApplyValues = true)
        {
            // Parse returns at once for a cached tree. An empty expression passes Parse but leaves
            // root null, so it also ends up here.
            if (!Parse(a_VariableDict) || root == null)
            {
                throw new BoolParseException("Error(s) in expression: " + string.Join(",", Errors));
            }

            // Applies values throughout the tree to avoid having to do overly expesnisve REF/Code evaluations
            if (a_ApplyValues)
            {
                // Passing false reuses the ValueEvaluated values stored by an earlier Evaluate or
                // ApplyValues call, which avoids new variable, reference and code lookups.
                applyValues(a_VariableDict, a_RefResolver);
            }

            // The root always comes from parseCondition, so it is an operator node and
            // evaluateRecursive returns a bool for it.
            return (evaluateRecursive(root, a_VariableDict, a_RefResolver) as bool?) ?? false;
        }

        /// <summary>
        /// Lets callers resolve the values once and then call Evaluate with a_ApplyValues set to
        /// false.
        /// </summary>
        public void ApplyValues(CVariableDict<Object> a_VariableDict, IRefResolver? a_RefResolver = null)
        {
            applyValues(a_VariableDict, a_RefResolver);
        }

        private object? evaluateRecursive(CBoolTreeNode a_TreeNode, CVariableDict<Object> a_VariableDict,
            IRefResolver? a_RefResolver = null)
        {
            if (a_TreeNode is null)
            {
                return null;
            }

            // Leaf nodes only return what applyValuesRecursive stored. No lookups happen during
            // this pass.
            if (CBoolTokenizer.TokenIsValueType(a_TreeNode.TokenType) || a_TreeNode.TokenType == BoolTokenType.CODE)
            {
                return a_TreeNode.ValueEvaluated;
            }

            // Both sides are evaluated before the operator is applied, so and and or do not
            // short-circuit, and every child's Result gets set.
            dynamic? leftEvaluatedValue = evaluateRecursive(a_TreeNode.Left, a_VariableDict, a_RefResolver);
            dynamic? rightEvaluatedValue = evaluateRecursive(a_TreeNode.Right, a_VariableDict, a_RefResolver);

            // Convert to double if possible
            if (leftEvaluatedValue is int)
            {
                leftEvaluatedValue = (double)leftEvaluatedValue;
            }

            if (rightEvaluatedValue is int)
            {
                rightEvaluatedValue = (double)rightEvaluatedValue;
            }

            // The comparer is chosen from the left value's runtime type, and the dynamic call
            // picks its Equal, Greater, Lesser or In method at run time.
            dynamic comparer = CComparerFactory.GetComparer(leftEvaluatedValue.GetType());
            bool isEqual;

            switch (a_TreeNode.TokenType)
            {
                case BoolTokenType.EQ:
                {
                    validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                    isEqual = comparer.Equal<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                    break;
                }
                case BoolTokenType.NEQ:
                {
                    validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                    isEqual = !comparer.Equal<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                    break;
                }
                case BoolTokenType.GT:
                {
                    validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                    isEqual = comparer.Greater<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                    break;
                }
                // Greater-or-equal is built as Greater or Equal. For 5.0 and 5.0, Greater is false
                // and Equal is true, so the result is true.
                case BoolTokenType.GTE:
                    {
                        validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                        var gtResult = comparer.Greater<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        isEqual = gtResult || comparer.Equal<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        break;
                    }
                case BoolTokenType.LT:
                {
                    validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                    isEqual = comparer.Lesser<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                    break;
                }
                case BoolTokenType.LTE:
                    {
                        validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                        var ltResult = comparer.Lesser<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        isEqual = ltResult || comparer.Equal<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        break;
                    }
                case BoolTokenType.IN:
                {
                    validateNotNull(leftEvaluatedValue, rightEvaluatedValue);
                    isEqual = comparer.In<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                    break;
                }
                // Both children must already be bools. In practice they are condition nodes,
                // because parseCondition never returns a bare value.
                case BoolTokenType.AND:
                    {
                        if (leftEvaluatedValue is bool && rightEvaluatedValue is bool)
                        {
                            isEqual = (bool)leftEvaluatedValue && (bool)rightEvaluatedValue;
                        }
                        else
                        {
                            throw new TypeException(string.Format("Error evaluating values {0}, {1} ", leftEvaluatedValue,
                                rightEvaluatedValue) + $"for tree node {a_TreeNode}");
                        }

                        break;
                    }
                case BoolTokenType.OR:
                    {
                        if (leftEvaluatedValue is bool && rightEvaluatedValue is bool)
                        {
                            isEqual = (bool)leftEvaluatedValue || (bool)rightEvaluatedValue;
                        }
                        else
                        {
                            throw new TypeException(string.Format("Error evaluating values {0}, {1} ", leftEvaluatedValue,
                                rightEvaluatedValue) + $"for tree node {a_TreeNode}");
                        }

                        break;
                    }
                // Implicit comparison made for a lone value. An array or range on the right is
                // tested for membership using a comparer chosen from the right value's type. A
                // regex token is matched, and anything else is tested for equality.
                case BoolTokenType.BOOL:
                    {
                        if (a_TreeNode.Right.TokenType == BoolTokenType.ARR || a_TreeNode.Right.TokenType == BoolTokenType.RANGE)
                        {
                            comparer = CComparerFactory.GetComparer(rightEvaluatedValue!.GetType());
                            isEqual = comparer.In<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        }
                        else if (a_TreeNode.Right.TokenType == BoolTokenType.REG)
                        {
                            // Assumes that the value to compare is always the left node of a regex expr
                            isEqual = CRegexEvaluator.Match(leftEvaluatedValue, rightEvaluatedValue);
                        }
                        else
                        {
                            isEqual = comparer.Equal<object, object>(leftEvaluatedValue, rightEvaluatedValue);
                        }

                        break;
                    }
                default:
                {
                    throw new TypeException($"Unexpected Operand: {a_TreeNode.TokenType}, for node {a_TreeNode}");
                }
            }

            // Negation from a leading or infix not is applied after the comparison. For example,
            // "not x > 5" with x = 3 gives false, then true.
            if (a_TreeNode.Negated)
            {
                isEqual = !isEqual;
            }

            // The outcome is stored on the node, so it stays readable after evaluation, for
            // example when walking the tree.
            a_TreeNode.Result = isEqual;
            return isEqual;

            // Guards every comparison operator before the comparer is called. It throws if either
            // side is null.
            void validateNotNull(object? leftValue, object? rightValue)
            {
                if (leftValue == null || rightValue == null)
                {
                    throw new TypeException(string.Format("Error evaluating values {0}, {1} for ", leftValue, rightValue) +
                        $"tree node {a_TreeNode} (both are null)");
                }
            }
        }

        /// <summary>
        /// Evaluates the open parseTree to a string
        /// </summary>
        /// <param name="a_RefResolver"></param>
        /// <returns>A string representation of the Expression, with evaluated values</returns>
        public string ToFormattedString(IRefResolver? a_RefResolver = null)
        {
            // Returns an empty string when there is no usable tree, for example before parsing or
            // for an empty expression.
            if (!IsParsed || Root == null)
            {
                return "";
            }

            return Root.ExpressionWithEvaluatedValues(a_RefResolver);
        }

        /// <summary>
        /// Yields left subtree, node, right subtree. For AND(GT(a, 1), LT(b, 2)) the order is a,
        /// GT, 1, AND, b, LT, 2. Indexer nodes are not visited.
        /// </summary>
        public static IEnumerable<CBoolTreeNode> InOrderTraversal(CBoolTreeNode node)
        {
            if (node != null)
            {
                foreach (var child in InOrderTraversal(node.Left))
                    yield return child;

                yield return node;
                foreach (var child in InOrderTraversal(node.Right))
                    yield return child;
            }
        }

        /// <summary>
        /// In-order walk starting from the parsed root. Nothing is yielded when root is null.
        /// </summary>
        public IEnumerable<CBoolTreeNode> InOrderTraversal()
        {
            foreach (var child in InOrderTraversal(Root))
                yield return child;
        }

        /// <summary>
        /// Yields the node before its subtrees. For AND(GT(a, 1), LT(b, 2)) the order is AND, GT,
        /// a, 1, LT, b, 2.
        /// </summary>
        public IEnumerable<CBoolTreeNode> PreOrderTraversal(CBoolTreeNode node)
        {
            if (node != null)
            {
                yield return node;

                foreach (var child in PreOrderTraversal(node.Left))
                    yield return child;

                foreach (var child in PreOrderTraversal(node.Right))
                    yield return child;
            }
        }

        /// <summary>
        /// Yields both subtrees before the node. For AND(GT(a, 1), LT(b, 2)) the order is a, 1, GT,
        /// b, 2, LT, AND, which is the order evaluateRecursive finishes nodes in.
        /// </summary>
        public IEnumerable<CBoolTreeNode> PostOrderTraversal(CBoolTreeNode node)
        {
            if (node != null)
            {
                foreach (var child in PostOrderTraversal(node.Left))
                    yield return child;

                foreach (var child in PostOrderTraversal(node.Right))
                    yield return child;

                yield return node;
            }
        }

        /// <summary>
        /// Breadth-first walk from the parsed root, using a FIFO queue with each node's left child
        /// queued before its right. For AND(GT(a, 1), LT(b, 2)) the order is AND, GT, LT, a, 1, b,
        /// 2.
        /// </summary>
        public IEnumerable<CBoolTreeNode> LevelOrderTraversal(CBoolTreeNode node)
        {
            if (root == null)
                yield break;

            Queue<CBoolTreeNode> queue = new Queue<CBoolTreeNode>();
            queue.Enqueue(root);

            while (queue.Count > 0)
            {
                CBoolTreeNode current = queue.Dequeue();
                yield return current;

                if (current.Left != null)
                    queue.Enqueue(current.Left);

                if (current.Right != null)
                    queue.Enqueue(current.Right);
            }
        }

        /// <summary>
        /// Releases the tree. m_isParsed stays true, but Parse's shortcut also needs a non-null
        /// root, so a later Parse or Evaluate tokenizes and parses again.
        /// </summary>
        public void Dispose()
        {
            Root?.Dispose();
            Root = null;
        }
    }
}
