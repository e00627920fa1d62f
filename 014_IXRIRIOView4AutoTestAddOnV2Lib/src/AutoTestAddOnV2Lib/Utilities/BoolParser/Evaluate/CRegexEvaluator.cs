/*
 * Parses regex literals written as r"..." or r("...", Option|Option) and tests text against them
 * with Regex.IsMatch. GetRegexExpression splits a literal into its pattern and the combined
 * RegexOptions, and Match runs the result. The static patterns describe the two literal forms and
 * the option names they accept.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate
{
    public class CRegexEvaluator
    {
        /// <summary>
        /// Alternation of every RegexOptions member name as a whole word, including any surrounding
        /// whitespace.
        /// </summary>
        public static readonly string RxRegexArguments = string.Join("|", Enum.GetValues(typeof(RegexOptions)).Cast<RegexOptions>().Select(c => @"\s*\b" + c.ToString() + @"\b\s*"));
        public static readonly string RxRegexSimple = @"[r](?<qreg>[""'])((?:\\\k<qreg>|(?:(?!\k<qreg>)).)*)(\k<qreg>)";
        public static readonly string RxRegexWithArgs = @"[r][\(](?<qrega>[""'])((?:\\\k<qrega>|(?:(?!\k<qrega>)).)*)(\k<qrega>)([,](" + RxRegexArguments + @")(\|(" + RxRegexArguments + @"))*)?[\)]";

        public static bool Match(string text, string expression)
        {
            (string regexExpression, RegexOptions options) = GetRegexExpression(expression);
            return Regex.IsMatch(text, regexExpression, options);
        }

        /// <summary>
        /// e.g. r(&quot;expression&quot;,IgnoreCase|IgnoreWhitespace)
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static (string, RegexOptions) GetRegexExpression(string expression)
        {
            // Short form: the leading r, the opening quote and the final character are cut off,
            // and the pattern always gets IgnorePatternWhitespace. E.g. r"a b" gives the pattern a
            // b, in which the space is then ignored.
            if (expression.StartsWith("r\"") || expression.StartsWith("r'"))
            {
                return (expression.Substring(2, expression.Length - 2 - 1), RegexOptions.IgnorePatternWhitespace);
            }
            /// New Format: r("Regex Expression",(RegexOptions|RegexOptions|RegexOptions)+)? || expression e.g. r("123", IgnoreCase | Explicit)
            if (expression.StartsWith("r(\"") || expression.StartsWith("r('"))
            {
                char begin = expression[2];
                // The last occurrence of the opening quote closes the pattern, so quotes inside
                // the pattern are kept. E.g. for r("123", IgnoreCase | Explicit) the quote is at
                // index 2, end is 6, and the pattern is 123.
                int end = expression.LastIndexOf(begin);
                string exp = end != -1 ? expression.Substring(3, end - 3) : expression.Substring(3, expression.Length - 3 - 1);
                // Option names are searched for between the closing quote and the final
                // parenthesis and OR-ed together starting from None. A literal without options
                // therefore gets RegexOptions.None.
                var regexOptionsExpression = Regex.Matches(expression.Substring(end, expression.Length - end - 1), RxRegexArguments).Select(match => match.Value);
                return (exp, regexOptionsExpression.Aggregate(RegexOptions.None, (options, arg) => options | (RegexOptions)Enum.Parse(typeof(RegexOptions), arg)));
            }
            throw new ArgumentException("Invalid format for regex string " + expression);
        }
    }
}
