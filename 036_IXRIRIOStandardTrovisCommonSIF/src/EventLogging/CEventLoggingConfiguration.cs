using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
    /// <summary>
    /// How the event log is laid out: its columns (fields), the choices of the items-per-page
    /// box ("10;50;all") and the number of events it holds.
    /// </summary>
    public class CEventLoggingConfiguration
    {
        public CEventLoggingConfiguration(string a_strFields, string a_strComboBoxItems, int a_nParameterCount)
        {
            eventLoggingFields = a_strFields.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => new CEventLoggingField(f.Trim())).ToList();
            comboBoxItems = a_strComboBoxItems;
            parameterCount = a_nParameterCount;
        }

        public IList<CEventLoggingField> eventLoggingFields { get; private set; }

        public string comboBoxItems { get; private set; }

        /// <summary>The number of events.</summary>
        public int parameterCount { get; private set; }
    }
}
