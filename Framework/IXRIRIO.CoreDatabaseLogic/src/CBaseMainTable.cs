using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// Module-wide settings: the values of table "_Main" (ID, Value), the protocols of table
    /// "_Protocols", the icons of table "_Icons" (Index, File) and the argument lists of table
    /// "_ArgumentLists" (Name, Arguments), which hook arguments name (see CHookCall).
    /// </summary>
    public class CBaseMainTable : IBaseMainTable
    {
        private readonly CBaseDatabase m_database;
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        private readonly Dictionary<int, string> m_iconFiles = new Dictionary<int, string>();
        private readonly Dictionary<string, string> m_argumentLists = new Dictionary<string, string>();

        public CBaseMainTable(CBaseDatabase a_database, CTurboDataSet a_dataSet)
        {
            m_database = a_database;
            CTurboDataTable mainTable = a_dataSet.getTable("_Main");
            for (int i = 0; mainTable != null && i < mainTable.rowCount; i++)
            {
                m_values[CBaseDatabase.getItem(mainTable, "ID", i)] = CBaseDatabase.getItem(mainTable, "Value", i);
            }
            CTurboDataTable iconTable = a_dataSet.getTable("_Icons");
            for (int i = 0; iconTable != null && i < iconTable.rowCount; i++)
            {
                m_iconFiles[CBaseDatabase.parseInt(CBaseDatabase.getItem(iconTable, "Index", i), i)] = CBaseDatabase.getItem(iconTable, "File", i);
            }
            CTurboDataTable argumentListTable = a_dataSet.getTable("_ArgumentLists");
            for (int i = 0; argumentListTable != null && i < argumentListTable.rowCount; i++)
            {
                m_argumentLists[CBaseDatabase.getItem(argumentListTable, "Name", i)] = CBaseDatabase.getItem(argumentListTable, "Arguments", i);
            }
            onlineModus = CBaseDatabase.parseBool(getValue("OnlineModus"), false);
            alarmSystem = CBaseDatabase.parseBool(getValue("AlarmSystem"), false);
            precision = CBaseDatabase.parseDouble(getValue("Precision"), 0);
        }

        /// <summary>
        /// Tolerance within which two converted values of the module count as equal (row
        /// "Precision"; none: 0).
        /// </summary>
        public double precision { get; private set; }

        /// <summary>
        /// Called once the parameters exist, to link the protocols and the file name parameters.
        /// </summary>
        private static readonly string[] s_protocolColumns = { "Name", "Library", "Address", "AddressInfobar", "Hidden" };

        internal void linkParameters(CTurboDataTable a_protocolTable)
        {
            List<CBaseSdcTable> protocols = new List<CBaseSdcTable>();
            for (int i = 0; a_protocolTable != null && i < a_protocolTable.rowCount; i++)
            {
                string strAddress = CBaseDatabase.getItem(a_protocolTable, "Address", i);
                CBaseSdcTable protocol = new CBaseSdcTable(
                    CBaseDatabase.getItem(a_protocolTable, "Name", i),
                    CBaseDatabase.getItem(a_protocolTable, "Library", i),
                    strAddress.Length == 0 ? null : m_database.getParameter(CBaseDatabase.parseInt(strAddress, -1)),
                    CBaseDatabase.parseBool(CBaseDatabase.getItem(a_protocolTable, "AddressInfobar", i), false),
                    CBaseDatabase.parseBool(CBaseDatabase.getItem(a_protocolTable, "Hidden", i), false));
                foreach (string strColumn in a_protocolTable.columns.Except(s_protocolColumns))
                {
                    protocol.communicationParameters[strColumn] = CBaseDatabase.getItem(a_protocolTable, strColumn, i);
                }
                protocols.Add(protocol);
            }
            if (protocols.Count == 0)
            {
                protocols.Add(new CBaseSdcTable("", "", null, false, true));
            }
            sdcProtcolTables = protocols.ToArray();
            fileNameParameters = getValue("FileNameParameters").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => m_database.getParameter(CBaseDatabase.parseInt(s, -1)))
                .Where(p => p != null)
                .Cast<IBaseParameter>()
                .ToArray();
        }

        /// <summary>
        /// The view function of the info bar: calls the hook of row "InfobarView", which builds the
        /// content of the info bar and hands it over as the additional value "guiElement"; without
        /// one the info bar stays empty.
        /// </summary>
        public void infobarView()
        {
            m_database.callGlobalHook("InfobarView", null);
        }

        /// <summary>
        /// A value of table "_Main", or "" if the module sets none.
        /// </summary>
        public string getValue(string a_strId)
        {
            return m_values.TryGetValue(a_strId, out string strValue) ? strValue : "";
        }

        /// <summary>
        /// The arguments ("arg;arg;...") of the argument list of that name, or null if the module has none.
        /// </summary>
        public string getArgumentList(string a_strName)
        {
            return m_argumentLists.TryGetValue(a_strName, out string strArguments) ? strArguments : null;
        }

        public bool onlineModus { get; }

        public bool alarmSystem { get; }

        public IBaseSdcTable[] sdcProtcolTables { get; private set; }

        public int sdcCurrentProtocolIndex { get; set; }

        /// <summary>
        /// Whether the dependencies between the tree's parameters are followed automatically; the
        /// add-ons switch it off while they use another protocol.
        /// </summary>
        public bool autoTreeDep { get; set; }

        public IBaseSdcTable currentSdcProtocolTable
        {
            get { return sdcProtcolTables[sdcCurrentProtocolIndex]; }
        }

        public IEnumerable<IBaseParameter> fileNameParameters { get; private set; }

        /// <summary>
        /// The full path of the icon file with that index, or null if the module has none.
        /// </summary>
        public string getIconFilename(int a_nIconIndex)
        {
            if (!m_iconFiles.TryGetValue(a_nIconIndex, out string strFile))
            {
                return null;
            }
            return Path.Combine(m_database.moduleDirectory, strFile);
        }

        public void globalValidate()
        {
            m_database.callGlobalHook("GlobalValidate", new List<IDelayedOperation>());
        }
    }
}
