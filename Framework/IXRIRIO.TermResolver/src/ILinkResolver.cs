using System;

namespace IXRIRIO.TermResolver
{
    /// <summary>
    /// Resolves the "&amp;..." references of a text or term to their current values.
    /// </summary>
    public interface ILinkResolver
    {
        /// <summary>
        /// The current value of a reference; a_lastPropertyValue is the value the property had
        /// before (for references to it).
        /// </summary>
        object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue);

        /// <summary>
        /// Raised when the resolved values may have changed.
        /// </summary>
        event EventHandler applyDataEvent;
    }
}
