using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.TermResolver
{
    /// <summary>
    /// Evaluates one term: literals (numbers with "." as decimal point, "..." or '...' strings,
    /// true, false), links ("&amp;" followed by letters, digits, '.', '%', '_'), names (a letter
    /// followed by letters, digits, '_'; resolved like links, without "&amp;"), parentheses, unary !
    /// and -, * / %, + - (+ joins texts when a side is no number), &lt; &lt;= &gt; &gt;=, == !=, &amp;&amp; ||,
    /// with the usual precedence. A fault throws a FormatException.
    /// </summary>
    internal class CTermEvaluator
    {
        private readonly string m_strTerm;
        private readonly Func<string, object> m_resolveLink;
        private int m_nPos;

        private CTermEvaluator(string a_strTerm, Func<string, object> a_resolveLink)
        {
            m_strTerm = a_strTerm;
            m_resolveLink = a_resolveLink;
        }

        /// <summary>
        /// Parses the whole term as one || chain. Anything left after it throws instead of being
        /// ignored, such as "e5" in "1e5" or "= 2" in "a = 2".
        /// </summary>
        public static object evaluate(string a_strTerm, Func<string, object> a_resolveLink)
        {
            CTermEvaluator evaluator = new CTermEvaluator(a_strTerm, a_resolveLink);
            object value = evaluator.parseOr();
            evaluator.skipBlanks();
            if (evaluator.m_nPos < a_strTerm.Length)
            {
                throw new FormatException("Unexpected '" + a_strTerm.Substring(evaluator.m_nPos) + "'");
            }
            return value;
        }

        /// <summary>
        /// The link tokens of a term (with "&amp;"), in order.
        /// </summary>
        public static IEnumerable<string> getLinks(string a_strTerm)
        {
            // Quotes are tracked so that an "&" inside a text literal is not reported. As in
            // parsePrimary, a text ends at the next quote of the same kind, with no escapes.
            bool bInString = false;
            char chQuote = ' ';
            for (int i = 0; i < a_strTerm.Length; i++)
            {
                char ch = a_strTerm[i];
                if (bInString)
                {
                    bInString = ch != chQuote;
                }
                else if (ch == '"' || ch == '\'')
                {
                    bInString = true;
                    chQuote = ch;
                }
                else if (ch == '&' && i + 1 < a_strTerm.Length && isLinkChar(a_strTerm[i + 1]))
                {
                    int nStart = i;
                    i++;
                    while (i < a_strTerm.Length && isLinkChar(a_strTerm[i]))
                    {
                        i++;
                    }
                    yield return a_strTerm.Substring(nStart, i - nStart);
                    // Steps back onto the last link character, since the for loop's i++ would
                    // otherwise skip the character after the link.
                    i--;
                }
                else if (ch == '&')
                {
                    i++;
                }
            }
        }

        private static bool isLinkChar(char a_ch)
        {
            return char.IsLetterOrDigit(a_ch) || a_ch == '.' || a_ch == '%' || a_ch == '_';
        }

        private object parseOr()
        {
            object value = parseAnd();
            while (take("||"))
            {
                // The right side is always parsed and converted, even when the left already
                // decides, so a right side that is no truth value throws. Without any || the value
                // is returned unconverted.
                bool bRight = toBool(parseAnd());
                value = toBool(value) || bRight;
            }
            return value;
        }

        private object parseAnd()
        {
            object value = parseEquality();
            while (take("&&"))
            {
                bool bRight = toBool(parseEquality());
                value = toBool(value) && bRight;
            }
            return value;
        }

        private object parseEquality()
        {
            object value = parseRelational();
            while (true)
            {
                if (take("=="))
                {
                    value = areEqual(value, parseRelational());
                }
                else if (take("!="))
                {
                    value = !areEqual(value, parseRelational());
                }
                else
                {
                    return value;
                }
            }
        }

        private object parseRelational()
        {
            object value = parseAdditive();
            while (true)
            {
                string strOperator = take("<=") ? "<=" : take(">=") ? ">=" : take("<") ? "<" : take(">") ? ">" : null;
                if (strOperator == null)
                {
                    return value;
                }
                object right = parseAdditive();
                double dLeft, dRight;
                // A numeric comparison needs both sides to convert to numbers. Otherwise the texts
                // compare ordinally, so 10 < 'x' is true because '1' sorts before 'x'.
                int nCompare = toNumber(value, out dLeft) && toNumber(right, out dRight)
                    ? dLeft.CompareTo(dRight)
                    : String.CompareOrdinal(toText(value), toText(right));
                value = strOperator == "<" ? nCompare < 0 : strOperator == "<=" ? nCompare <= 0 : strOperator == ">" ? nCompare > 0 : nCompare >= 0;
            }
        }

        private object parseAdditive()
        {
            object value = parseMultiplicative();
            while (true)
            {
                if (take("+"))
                {
                    object right = parseMultiplicative();
                    double dLeft, dRight;
                    // Texts that parse as numbers are added, so '1' + '2' gives 3. By contrast 1 +
                    // 'a' gives "1a" and true + 1 gives "True1".
                    value = toNumber(value, out dLeft) && toNumber(right, out dRight) ? (object)(dLeft + dRight) : toText(value) + toText(right);
                }
                else if (take("-"))
                {
                    // Unlike +, minus is numeric only and throws for texts.
                    value = number(value) - number(parseMultiplicative());
                }
                else
                {
                    return value;
                }
            }
        }

        private object parseMultiplicative()
        {
            object value = parseUnary();
            while (true)
            {
                if (take("*"))
                {
                    value = number(value) * number(parseUnary());
                }
                else if (take("/"))
                {
                    // Dividing by zero gives an infinity and % by zero gives NaN, without an
                    // exception.
                    value = number(value) / number(parseUnary());
                }
                else if (take("%"))
                {
                    value = number(value) % number(parseUnary());
                }
                else
                {
                    return value;
                }
            }
        }

        private object parseUnary()
        {
            if (take("!"))
            {
                return !toBool(parseUnary());
            }
            // Recursion lets unary operators nest and bind tighter than binary ones: 2--1 is 2 -
            // (-1) = 3.
            if (take("-"))
            {
                return -number(parseUnary());
            }
            return parsePrimary();
        }

        private object parsePrimary()
        {
            skipBlanks();
            if (m_nPos >= m_strTerm.Length)
            {
                throw new FormatException("Value expected at the end");
            }
            char ch = m_strTerm[m_nPos];
            if (take("("))
            {
                object value = parseOr();
                if (!take(")"))
                {
                    throw new FormatException("')' expected");
                }
                return value;
            }
            if (ch == '"' || ch == '\'')
            {
                int nEnd = m_strTerm.IndexOf(ch, m_nPos + 1);
                if (nEnd < 0)
                {
                    throw new FormatException("Text without end");
                }
                string strText = m_strTerm.Substring(m_nPos + 1, nEnd - m_nPos - 1);
                m_nPos = nEnd + 1;
                return strText;
            }
            if (ch == '&')
            {
                int nStart = m_nPos++;
                while (m_nPos < m_strTerm.Length && isLinkChar(m_strTerm[m_nPos]))
                {
                    m_nPos++;
                }
                if (m_nPos == nStart + 1)
                {
                    throw new FormatException("Link without name");
                }
                // The link is handed to the resolver with its "&".
                return m_resolveLink(m_strTerm.Substring(nStart, m_nPos - nStart));
            }
            if (char.IsDigit(ch) || ch == '.')
            {
                int nStart = m_nPos;
                // Digits and dots are taken as one run, so "1.2.3" or "." reaches double.Parse and
                // throws a FormatException. Literals have no exponent syntax.
                while (m_nPos < m_strTerm.Length && (char.IsDigit(m_strTerm[m_nPos]) || m_strTerm[m_nPos] == '.'))
                {
                    m_nPos++;
                }
                return double.Parse(m_strTerm.Substring(nStart, m_nPos - nStart), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (char.IsLetter(ch))
            {
                int nStart = m_nPos;
                while (m_nPos < m_strTerm.Length && (char.IsLetterOrDigit(m_strTerm[m_nPos]) || m_strTerm[m_nPos] == '_'))
                {
                    m_nPos++;
                }
                string strWord = m_strTerm.Substring(nStart, m_nPos - nStart);
                // Only lower-case true and false are literals; "True" goes to the resolver as a
                // name.
                if (strWord == "true" || strWord == "false")
                {
                    return strWord == "true";
                }
                return m_resolveLink(strWord);
            }
            throw new FormatException("Unexpected '" + ch + "'");
        }

        private void skipBlanks()
        {
            while (m_nPos < m_strTerm.Length && char.IsWhiteSpace(m_strTerm[m_nPos]))
            {
                m_nPos++;
            }
        }

        /// <summary>
        /// Takes the operator if it comes next; a single &lt; &gt; ! is not taken when it starts
        /// &lt;= &gt;= !=, a single = never.
        /// </summary>
        private bool take(string a_strOperator)
        {
            skipBlanks();
            if (String.CompareOrdinal(m_strTerm, m_nPos, a_strOperator, 0, a_strOperator.Length) != 0)
            {
                return false;
            }
            if (a_strOperator.Length == 1 && "<>!".IndexOf(a_strOperator[0]) >= 0 && m_nPos + 1 < m_strTerm.Length && m_strTerm[m_nPos + 1] == '=')
            {
                return false;
            }
            m_nPos += a_strOperator.Length;
            return true;
        }

        private static bool areEqual(object a_left, object a_right)
        {
            double dLeft, dRight;
            if (toNumber(a_left, out dLeft) && toNumber(a_right, out dRight))
            {
                return dLeft == dRight;
            }
            // When one side is a bool, the other is converted with toBool, so true == 1 is true
            // and true == 'yes' throws.
            if (a_left is bool || a_right is bool)
            {
                return toBool(a_left) == toBool(a_right);
            }
            // The comparison is case-sensitive. A null value compares as "", so it equals ''.
            return String.Equals(toText(a_left), toText(a_right), StringComparison.Ordinal);
        }

        private static double number(object a_value)
        {
            double dValue;
            if (!toNumber(a_value, out dValue))
            {
                throw new FormatException("'" + toText(a_value) + "' is no number");
            }
            return dValue;
        }

        private static bool toNumber(object a_value, out double a_dValue)
        {
            a_dValue = 0;
            // Bools never count as numbers even though they are IConvertible; this is what keeps
            // true + 1 a text.
            if (a_value is bool || a_value == null)
            {
                return false;
            }
            if (a_value is string)
            {
                // A text from the resolver parses with the invariant culture and may carry an
                // exponent or surrounding blanks, so "1e3" counts as 1000. "1,5" stays text.
                return double.TryParse((string)a_value, NumberStyles.Float, CultureInfo.InvariantCulture, out a_dValue);
            }
            if (a_value is IConvertible)
            {
                a_dValue = Convert.ToDouble(a_value, CultureInfo.InvariantCulture);
                return true;
            }
            return false;
        }

        internal static bool toBool(object a_value)
        {
            if (a_value is bool)
            {
                return (bool)a_value;
            }
            double dValue;
            if (toNumber(a_value, out dValue))
            {
                // NaN counts as true, since it is not 0.
                return dValue != 0;
            }
            bool bValue;
            // bool.TryParse ignores case, so 'TRUE' is true. A text like '1' has already been
            // taken as a number above.
            if (a_value is string && bool.TryParse((string)a_value, out bValue))
            {
                return bValue;
            }
            throw new FormatException("'" + toText(a_value) + "' is no truth value");
        }

        /// <summary>
        /// A value as text: numbers with the invariant culture, bools as True/False.
        /// </summary>
        internal static string toText(object a_value)
        {
            if (a_value == null)
            {
                return "";
            }
            if (a_value is double)
            {
                return ((double)a_value).ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(a_value, CultureInfo.InvariantCulture);
        }
    }
}
