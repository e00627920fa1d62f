/*
 * Splits a boolean expression string into typed tokens with one large alternation regex. It then
 * walks the matches in order, classifying each one, tracking bracket depth and rejecting text that
 * no pattern covers. Tokenize stores the result in Tokens and in a parallel StringTokens list and
 * resets a read index. Peek, Current, HasNext, PeekTokenType, PeekNextToken and Next all read
 * through that index, so Tokenize must run before any of them. CanBeTokenized runs the same pass
 * purely as a check and empties both lists again. Bad input surfaces as TokenizerException,
 * SyntaxErrorException or FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate;
using System.Net.Mime;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser
{
    public class CBoolTokenizer
    {
        /// <summary>
        /// Matches literals such as Time(1.02:03:04): optional digits, a dot, then three
        /// colon-separated groups of one or two digits. The tokenizer gives any such match the type
        /// NUM.
        /// </summary>
        public static readonly string rxTime = @"Time\(\d*\.\d\d?\:\d\d?\:\d\d?\)";

        public string Expression { get; }
        public List<string> StringTokens { get; set; } = new List<string>();
        public List<CBoolToken> Tokens { get; set; } = new List<CBoolToken>();

        // number of already read tokens
        private int index = 0;

        public CBoolTokenizer(string a_Expression)
        {
            Expression = a_Expression;
        }

        /// <summary>
        /// Returns the next unread token text without advancing. List.ElementAt throws
        /// ArgumentOutOfRangeException once HasNext is false, so callers check HasNext first.
        /// </summary>
        public string Peek
        {
            get
            {
                return StringTokens.ElementAt(index);
            }
        }

        /// <summary>
        /// Returns the most recently consumed token text. Before any Next call, index is 0 and the
        /// expression clamps it to 1, so it returns the first token, the same one Peek returns.
        /// </summary>
        public string Current
        {
            get
            {
                return StringTokens.ElementAt((index > 0 ? index : 1) - 1);
            }
        }

        /// <summary>
        /// True while unread tokens remain. It reads StringTokens, which Tokenize keeps the same
        /// length as Tokens.
        /// </summary>
        public bool HasNext
        {
            get
            {
                return index < StringTokens.Count;
            }
        }
        public BoolTokenType PeekTokenType
        {
            get
            {
                return Tokens.ElementAt(index).TokenType;
            }
        }

        public CBoolToken PeekNextToken
        {
            get
            {
                return Tokens.ElementAt(index);
            }
        }

        /// <summary>
        /// Checks if the next token type is a comparison, such as >= or !=
        /// </summary>
        public bool NextTokenTypeIsBoolOperator
        {
            get
            {
                // Checking HasNext first makes this return false at the end of input instead of
                // throwing from PeekTokenType. NOT is counted among the operators here, so a
                // pending not or ! also answers true.
                if (!HasNext)
                {
                    return false;
                }
                BoolTokenType nextTokenType = PeekTokenType;
                switch(nextTokenType)
                {
                    case BoolTokenType.GT:
                    case BoolTokenType.GTE:
                    case BoolTokenType.LT:
                    case BoolTokenType.LTE:
                    case BoolTokenType.EQ:
                    case BoolTokenType.IN:
                    case BoolTokenType.NEQ:
                    case BoolTokenType.NOT:
                        return true;
                }
                return false;
            }
        }

		/// <returns>
		/// Tokenises the expression and clears the result afterwards.
		/// Returns false if the tokenisation failed with a format error.
		/// </returns>
		public bool CanBeTokenized()
        {
            // Only FormatException maps to false; TokenizerException and SyntaxErrorException from
            // tokenize propagate to the caller. On success both lists are emptied, so Tokenize
            // must run again before any tokens are read.
            try
            {
                Tokenize();
                Tokens.Clear();
                StringTokens.Clear();
                return true;
            }
            catch (FormatException ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Gets the next token in the expression and advances the tokenizer
        /// </summary>
        /// <returns></returns>
        public CBoolToken Next()
        {
            // The post-increment returns the token at the current index and then counts it as
            // read, so afterwards Current returns that same token's text.
            return Tokens.ElementAt<CBoolToken>(index++);
        }

        /// <returns>
        /// Returns true if the token is a valid value type
        /// </returns>
        public static bool TokenIsValueType(BoolTokenType a_TokenType)
        {
            // CODE tokens, operators and brackets are not value types here, while RANGE is.
            return a_TokenType == BoolTokenType.NUM
                || a_TokenType == BoolTokenType.STR
                || a_TokenType == BoolTokenType.TRUE
                || a_TokenType == BoolTokenType.FALSE
                || a_TokenType == BoolTokenType.VAR
                || a_TokenType == BoolTokenType.REF
                || a_TokenType == BoolTokenType.ARR
                || a_TokenType == BoolTokenType.RANGE
                || a_TokenType == BoolTokenType.REG
                || a_TokenType == BoolTokenType.NONE;
        }

        public class TokenizerException : Exception
        {
            public TokenizerException()
            {
            }

            public TokenizerException(string message) : base(message)
            {
            }

            public TokenizerException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        private static List<CBoolToken> tokenize(string expression)
        {
            // IgnorePatternWhitespace makes the regex ignore literal spaces and treat # as a
            // comment that runs to the end of the line. That is why each sub-pattern's trailing #
            // note ends its own line inside rxNumber below.
            RegexOptions rxOptions = RegexOptions.IgnorePatternWhitespace;

            // Matches a whole {{...}} block lazily, so the first }} ends it; the lookbehind and
            // lookahead only restate braces the pattern already requires.
            string rxCode = @"\{\{(?<=\{\{).*?(?=\}\})\}\}";
            // The (?!\.) after a decimal point stops the number from consuming the first dot of
            // "..": in "1..5" this alternative matches only "1".
            string rxNum = @"[+-]?((\d+(\.(?!\.)\d*)?)|(\.\d+))  # any (signed) number";
            // Words such as and, or, in, not and True also fit this identifier pattern, so the
            // switch and the checks below, not this pattern, decide whether a word is a keyword.
            string rxVariable = @"[a-zA-Z_][a-zA-Z_\d+]*  # variable identifier";
            // Group q captures the opening quote, and the closing quote must be the same
            // character, so the other quote kind may appear freely inside. A backslash before the
            // matching quote lets that quote appear too.
            string rxString = @"(?<q>[""'])((?:\\\k<q>|(?:(?!\k<q>)).)*)(\k<q>)  # string";
            string rxNoneValType = @"\bNone\b | \bnull\b  # none types";

            // At each position the alternatives are tried left to right and the first success
            // wins, which is why two-character operators such as != and <= come before their
            // one-character forms. A word like "and" can be matched by rxVariable first. That is
            // harmless, because classification below goes by the matched text, not by which
            // alternative matched.
            string rxNumber = @"
                " + rxNum + @"
                |" + rxTime + @"
                |" + rxNoneValType + @"
                |" + rxCode + @"
                |" + rxString + @"
                |" + CRegexEvaluator.RxRegexSimple + @"
                |" + CRegexEvaluator.RxRegexWithArgs + @"
                |" + rxVariable + @"
                |" + CRefResolver.RxReference + @"
                | \band\b
                | &&
                | \,
                | \bor\b
                | \|\|
                | \bin\b
                | \.\.
                | !=
                | ==
                | <=
                | =<
                | >=
                | =>
                | <
                | >
                | \(
                | \)
                | \[
                | \]
                | \bnot\b
                | !  # not (!) has to be after the neq != so the neq != will match first
            ";

            // Regex.Matches silently skips text that no alternative covers. The loop finds those
            // gaps by comparing each match's start with the end of the previous match.
            MatchCollection matches = Regex.Matches(expression, rxNumber, rxOptions);
            List<CBoolToken> tokens = new List<CBoolToken>(matches.Count());

            int lastIndex = 0;
            int bracketCount = 0;
            int arrBracketCount = 0;
            int codeBracketCount = 0;
            foreach (Match match in matches.ToList<Match>())
            {
                //trigger Exception
                if (lastIndex != match.Index)
                {
                    string unknownString = expression.Substring(lastIndex, match.Index - lastIndex);
                    // Gaps made only of whitespace are allowed, and inside a code block
                    // (codeBracketCount above 0) any gap is tolerated.
                    if (codeBracketCount == 0 && unknownString.Length > 0 && unknownString.Trim() != "")
                    {
                        throw new TokenizerException($"Unknown token '{unknownString}' at index {lastIndex} (input: {expression})");
                    }
                }
                // Updated before the switch, so every match, including those that leave through
                // continue, moves the gap check forward.
                lastIndex = match.Index + match.Length;

                // Exact-text keywords and punctuation are handled here and continue the loop; any
                // other text falls through to the ordered checks below.
                switch (match.Value)
                {
                    case "and":
                    case "&&":
                        tokens.Add(new CBoolToken(BoolTokenType.AND, match.Value, match.Index));
                        continue;
                    case "or":
                    case "||":
                    case ",":
                        // Inside square brackets a comma, "or" or "||" separates array elements as
                        // ARRSEP; outside brackets all three mean logical OR.
                        if (arrBracketCount > 0)
                        {
                            tokens.Add(new CBoolToken(BoolTokenType.ARRSEP, match.Value, match.Index));
                        }
                        else
                        {
                            tokens.Add(new CBoolToken(BoolTokenType.OR, match.Value, match.Index));
                        }
                        continue;
                    case "not":
                    case "!":
                        tokens.Add(new CBoolToken(BoolTokenType.NOT, match.Value, match.Index));
                        continue;
                    case "(":
                        tokens.Add(new CBoolToken(BoolTokenType.LP, match.Value, match.Index));
                        bracketCount++;
                        continue;
                    case ")":
                        tokens.Add(new CBoolToken(BoolTokenType.RP, match.Value, match.Index));
                        bracketCount--;
                        // A depth below zero means this ) closes nothing, which is reported at
                        // once; any ( left unclosed is caught after the loop.
                        if (bracketCount < 0)
                        {
                            throw new SyntaxErrorException("')': no opening '(' found for bracket" +
                                $" at index {match.Index} (input: {expression})");
                        }
                        continue;
                    case "[":
                        tokens.Add(new CBoolToken(BoolTokenType.ARRLB, match.Value, match.Index));
                        arrBracketCount++;
                        continue;
                    case "]":
                        tokens.Add(new CBoolToken(BoolTokenType.ARRRB, match.Value, match.Index));
                        arrBracketCount--;
                        // Same underflow rule for square brackets, tracked separately, so "(" and
                        // "[" depths don't offset each other.
                        if (arrBracketCount < 0)
                        {
                            throw new SyntaxErrorException("']': no opening '[' found for bracket" +
                                $" at index {match.Index} (input: {expression})");
                        }
                        continue;
                    case "<":
                        tokens.Add(new CBoolToken(BoolTokenType.LT, match.Value, match.Index));
                        continue;
                    case "<=":
                    case "=<":
                        tokens.Add(new CBoolToken(BoolTokenType.LTE, match.Value, match.Index));
                        continue;
                    case ">":
                        tokens.Add(new CBoolToken(BoolTokenType.GT, match.Value, match.Index));
                        continue;
                    case ">=":
                    case "=>":
                        tokens.Add(new CBoolToken(BoolTokenType.GTE, match.Value, match.Index));
                        continue;
                    case "==":
                        tokens.Add(new CBoolToken(BoolTokenType.EQ, match.Value, match.Index));
                        continue;
                    case "in":
                        tokens.Add(new CBoolToken(BoolTokenType.IN, match.Value, match.Index));
                        continue;
                    case "!=":
                        tokens.Add(new CBoolToken(BoolTokenType.NEQ, match.Value, match.Index));
                        continue;
                    case "..":
                        tokens.Add(new CBoolToken(BoolTokenType.RANGE, match.Value, match.Index));
                        continue;
                    case "{{":
                        tokens.Add(new CBoolToken(BoolTokenType.CODELB, match.Value, match.Index));
                        codeBracketCount++;
                        continue;
                    case "}}":
                        tokens.Add(new CBoolToken(BoolTokenType.CODERB, match.Value, match.Index));
                        codeBracketCount--;
                        continue;
                }

                // The first test that holds decides the type. References (a leading &), quoted
                // strings, regex literals, None/null and the boolean words are therefore settled
                // before the general NUM and VAR checks.
                if (match.Value.StartsWith("&"))
                {
                    tokens.Add(new CBoolToken(BoolTokenType.REF, match.Value, match.Index));
                }
                else if ((match.Value.StartsWith("\"") && match.Value.EndsWith("\""))
                  || (match.Value.StartsWith("'") && match.Value.EndsWith("'")))
                {
                    tokens.Add(new CBoolToken(BoolTokenType.STR, match.Value, match.Index));
                }
                else if (Regex.IsMatch(match.Value, CRegexEvaluator.RxRegexSimple, RegexOptions.IgnorePatternWhitespace)
                  || Regex.IsMatch(match.Value, CRegexEvaluator.RxRegexWithArgs, RegexOptions.IgnorePatternWhitespace))
                {
                    tokens.Add(new CBoolToken(BoolTokenType.REG, match.Value, match.Index));
                }
                else if (match.Value == "None" || match.Value == "null")
                {
                    tokens.Add(new CBoolToken(BoolTokenType.NONE, match.Value, match.Index));
                }
                else if (match.Value == "True" || match.Value == "true")
                {
                    tokens.Add(new CBoolToken(BoolTokenType.TRUE, match.Value, match.Index));
                }
                else if (match.Value == "False" || match.Value == "false")
                {
                    tokens.Add(new CBoolToken(BoolTokenType.FALSE, match.Value, match.Index));
                }
                else if (Regex.IsMatch(match.Value, rxCode))
                {
                    tokens.Add(new CBoolToken(BoolTokenType.CODE, match.Value, match.Index));
                }
                else if (Regex.IsMatch(match.Value, rxTime))
                {
                    tokens.Add(new CBoolToken(BoolTokenType.NUM, match.Value, match.Index));
                }
                else if (Regex.Match(match.Value, "^" + rxNum + "$", rxOptions).Success)
                {
                    tokens.Add(new CBoolToken(BoolTokenType.NUM, match.Value, match.Index));
                }
                else if (Regex.Match(match.Value, "^" + rxVariable + "$", rxOptions).Success)
                {
                    tokens.Add(new CBoolToken(BoolTokenType.VAR, match.Value, match.Index));
                }
                else if (codeBracketCount == 0)
                {
                    throw new FormatException($"Did not recognize the token '{match.Value}' " +
                        $"at index {match.Index} (input: {expression})");
                }
            }

            // Catches non-whitespace text after the last match, which the gap check inside the
            // loop cannot see because it only looks before each match.
            if (lastIndex < expression.Length)
            {
                string trailingString = expression.Substring(lastIndex);
                if (codeBracketCount == 0 && trailingString.Trim() != "")
                {
                    throw new TokenizerException($"Unknown token '{trailingString}' at index {lastIndex} (input: {expression})");
                }
            }

            // A positive depth left over means an opening bracket was never closed; "(" is
            // reported ahead of "[" when both are open.
            if (bracketCount > 0)
            {
                throw new SyntaxErrorException("No closing ')' found in expression " + expression);
            }
            else if (arrBracketCount > 0)
            {
                throw new SyntaxErrorException("No closing ']' found in expression " + expression);
            }

            return tokens;
        }

        /// <summary>
        /// Overwrites any earlier result, keeps StringTokens index-aligned with Tokens and rewinds
        /// the read position, so calling it again restarts reading.
        /// </summary>
        public void Tokenize()
        {
            Tokens = tokenize(Expression);
            StringTokens = Tokens.Select(token => token.TokenString).ToList();
            Reset();
        }

        /// <summary>
        /// Rewinds reading to the first token without tokenizing again.
        /// </summary>
        public void Reset()
        {
            index = 0;
        }

        /// <summary>
        /// Index holds the match's character offset in the expression, and ToString returns the raw
        /// matched text, so printing a token shows exactly what was written.
        /// </summary>
        public record CBoolToken
        {
            public BoolTokenType TokenType;
            public string TokenString;
            public int Index;

            public CBoolToken(BoolTokenType TokenType, string TokenString, int Index)
            {
                this.TokenType = TokenType;
                this.TokenString = TokenString;
                this.Index = Index;
            }

            public override string ToString()
            {
                return TokenString;
            }
        }
    }
}
