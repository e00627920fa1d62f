using System.Collections.Generic;

namespace IXRIRIO.TermResolver
{
    /// <summary>
    /// Resolves texts with terms in braces ("Travel {&amp;12.value * 2} mm") to their current text.
    /// </summary>
    public interface IValueResolver
    {
        /// <summary>
        /// The text with each {term} replaced by its value (with bResolveVariables false only the
        /// text id is resolved).
        /// </summary>
        string parseText(string a_strText, bool bResolveVariables = true, object a_lastPropertyValue = null);

        /// <summary>
        /// The links the terms of the text name, each once, without "&amp;" and column.
        /// </summary>
        IEnumerable<string> getAllLinks(string a_strText);

        /// <summary>
        /// True when a term of the text names a link, so its value can change.
        /// </summary>
        bool isVolatile(string a_strText, object a_lastPropertyValue = null);
    }
}
