/*
 * Parses boolean expressions and keeps the parsers for expressions that contain a CODE token. Each
 * kept parser is stored under an integer built from the expression text plus the keys and runtime
 * type names of the supplied variables. CreateBoolParser tokenizes first to decide which path to
 * take. For CODE expressions it looks the parser up, or parses and stores it; all other
 * expressions are parsed again on every call, using the tokenizer that already ran. ClearCache
 * empties the store.
 */
using System.Diagnostics.CodeAnalysis;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser
{
    public class CBoolExpressionCache
    {
        /// <summary>
        /// The key is the int from CExpressionHash.GetHashCode, not the hash object. A hit returns
        /// the same parser instance that was stored earlier, and entries remain until ClearCache.
        /// </summary>
        Dictionary<int, CBoolParser> cache = new Dictionary<int, CBoolParser>();

        public CBoolExpressionCache()
        {
        }

        public void ClearCache()
        {
            cache.Clear();
        }

		public CBoolParser CreateBoolParser(string a_Expression, Context.CVariableDict<object> a_VariableDict)
        {
            CBoolTokenizer tokenizer = new CBoolTokenizer(a_Expression);
            tokenizer.Tokenize();
            if (tokenizer.Tokens.Any(token => token.TokenType == BoolTokenType.CODE))
            {
                CExpressionHash hash = new CExpressionHash(a_Expression, a_VariableDict);
                int hashCode = hash.GetHashCode();
                if (cache.ContainsKey(hashCode))
                {
                    return cache[hashCode];
                }
                // A cached parser is built from the expression string alone, not from the
                // tokenizer above.
                CBoolParser parser = new CBoolParser(a_Expression);
				parser.Parse(a_VariableDict);
                cache[hashCode] = parser;
                return parser;
            } else
            {
                // The uncached path hands over the tokenizer that was just run.
                CBoolParser parser = new CBoolParser(a_Expression, tokenizer);
                parser.Parse(a_VariableDict);
                return parser;
            }
        }

        public class CExpressionHash : IEqualityComparer<CExpressionHash>
        {
            public string Expression { get; }
            public HashSet<string> QualifiedVariableNames { get; }
            public int QualifiedVariableNamesHashCode { get; }

			public CExpressionHash(string a_Expression, Context.CVariableDict<object> a_VariableDict)
            {
                Expression = a_Expression;
                // Each entry becomes the value's full type name, or "null", followed by its key:
                // key "x" holding 5 gives "System.Int32x". A value that changes without changing
                // its type therefore keeps the same hash.
                IEnumerable<string> qualifiedVariableNames = a_VariableDict.Select(kv =>
                {
                    return makeQualifiedVariableName(kv.Key, kv.Value);
                }).Cast<string>();
                QualifiedVariableNames = qualifiedVariableNames.ToHashSet<string>();
                foreach (string name in qualifiedVariableNames)
                {
                    // Summing makes the total independent of the order in which the dictionary
                    // yields its entries.
                    QualifiedVariableNamesHashCode += name.GetHashCode() * 17;
                }
            }

            private string makeQualifiedVariableName(string key, object value)
            {
                return (value != null ? value.GetType().FullName : "null") + key;
            }

            public bool Equals(CExpressionHash? x, CExpressionHash? y)
            {
                if (x == null || y == null)
                {
                    return false;
                }
                // Two hashes are equal when their texts match and their name sets match in any
                // order; null on either side gives false.
                return x.Expression.Equals(y.Expression) && x.QualifiedVariableNames.SetEquals(y.QualifiedVariableNames);
            }


            public override int GetHashCode()
            {
                // Mixes the expression's hash with the precomputed variable-name total, so the
                // same text with other variable types or keys gives a different value.
                return Expression.GetHashCode() * 17 + QualifiedVariableNamesHashCode;
            }

            public int GetHashCode([DisallowNull] CExpressionHash obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
