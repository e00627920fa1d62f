/*
 * Holds one row of the _ASSERTS table as a condition, a severity and a message. The condition is
 * evaluated by the value resolver, and the term holds only when the result is exactly "True".
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.AssertAddOn
{
	internal class CAssertTerm
	{
		public enum assertType
		{
			Warning,
			Error
		}

		private IValueResolver m_valueResolver;

		private string m_strRawMessage;

		private string assert { get; set; }

		public assertType type { get; private set; }

		public string message => m_valueResolver.parseText(m_strRawMessage, bResolveVariables: true);

		public CAssertTerm(CTurboDataTable a_table, int a_nRowIndex, IValueResolver a_valueResolver)
		{
			m_valueResolver = a_valueResolver;
			// The braces make the resolver evaluate the whole expression, so a row "A > B" becomes
			// "{A > B}".
			assert = "{" + a_table.getItem("Assert", a_nRowIndex) + "}";
			// The parse ignores case, so "error" works; any other text throws, and the loader
			// catches it.
			type = (assertType)System.Enum.Parse(typeof(assertType), a_table.getItem("Type", a_nRowIndex), true);
			m_strRawMessage = a_table.getItem("Message", a_nRowIndex);
		}

		public bool assertTrue()
		{
			return bool.TrueString == m_valueResolver.parseText(assert, bResolveVariables: true);
		}

		public IEnumerable<IBaseTreeNode> getAssertTreeNodes(CLinkResolver a_linkResolver)
		{
			// Each link name found in the expression is mapped to its tree node.
			return m_valueResolver.getAllLinks(assert).Select((string s) => a_linkResolver.getTreeNodeByName(s));
		}
	}
}
