using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TermResolver
{
    /// <summary>
    /// Resolves texts with terms: a text "$$$id" is first the text of that id; then each "{term}"
    /// (not nested) is replaced by the value of the term (see CTermEvaluator), whose links the link
    /// resolver gives. A term that fails gives "#ERR: " and the fault, never an exception.
    /// </summary>
    public class CBaseValueResolver : IValueResolver
    {
        private const string TEXT_ID_PREFIX = "$$$";
        private const string ERROR_PREFIX = "#ERR: ";

        private readonly CBaseLanguageResourceManager m_rm;
        private readonly ILinkResolver m_linkResolver;

        public CBaseValueResolver(CBaseLanguageResourceManager a_rm, ILinkResolver a_linkResolver)
        {
            m_rm = a_rm;
            m_linkResolver = a_linkResolver;
        }

        public string parseText(string a_strText, bool bResolveVariables = true, object a_lastPropertyValue = null)
        {
            if (a_strText == null)
            {
                return null;
            }
            string strText = a_strText.StartsWith(TEXT_ID_PREFIX, StringComparison.Ordinal) ? m_rm.getString(a_strText.Substring(TEXT_ID_PREFIX.Length)) : a_strText;
            if (!bResolveVariables)
            {
                return strText;
            }
            StringBuilder result = new StringBuilder();
            int nPos = 0;
            foreach (Tuple<int, int> term in getTerms(strText))
            {
                result.Append(strText, nPos, term.Item1 - nPos);
                result.Append(evaluate(strText.Substring(term.Item1 + 1, term.Item2 - term.Item1 - 1), a_lastPropertyValue));
                nPos = term.Item2 + 1;
            }
            result.Append(strText, nPos, strText.Length - nPos);
            return result.ToString();
        }

        public IEnumerable<string> getAllLinks(string a_strText)
        {
            if (a_strText == null)
            {
                return new string[0];
            }
            return getTerms(a_strText)
                .SelectMany(t => CTermEvaluator.getLinks(a_strText.Substring(t.Item1 + 1, t.Item2 - t.Item1 - 1)))
                .Where(l => !l.StartsWith("&%", StringComparison.Ordinal))
                .Select(l => l.Substring(1).Split('.')[0])
                .Distinct()
                .ToList();
        }

        public bool isVolatile(string a_strText, object a_lastPropertyValue = null)
        {
            return a_strText != null && getTerms(a_strText).Any(t => CTermEvaluator.getLinks(a_strText.Substring(t.Item1 + 1, t.Item2 - t.Item1 - 1)).Any());
        }

        private string evaluate(string a_strTerm, object a_lastPropertyValue)
        {
            try
            {
                return CTermEvaluator.toText(CTermEvaluator.evaluate(a_strTerm, l => m_linkResolver.getCurrentValueAsObject(l, a_lastPropertyValue)));
            }
            catch (Exception x)
            {
                return ERROR_PREFIX + x.Message;
            }
        }

        /// <summary>
        /// Positions of the opening and closing brace of each term; a brace that is not closed
        /// starts no term.
        /// </summary>
        private static IEnumerable<Tuple<int, int>> getTerms(string a_strText)
        {
            List<Tuple<int, int>> terms = new List<Tuple<int, int>>();
            int nOpen = a_strText.IndexOf('{');
            while (nOpen >= 0)
            {
                int nClose = a_strText.IndexOf('}', nOpen + 1);
                if (nClose < 0)
                {
                    break;
                }
                terms.Add(Tuple.Create(nOpen, nClose));
                nOpen = a_strText.IndexOf('{', nClose + 1);
            }
            return terms;
        }
    }
}
