using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The numbered functions of the module (table "_Functions": ID, Hook): a device hook that
    /// answers a question of another hook, such as the values a parameter may take.
    /// </summary>
    public class CBaseFunctionTable
    {
        private readonly CBaseDatabase m_database;
        private readonly Dictionary<int, CHookCall> m_functions = new Dictionary<int, CHookCall>();

        public CBaseFunctionTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            for (int i = 0; a_table != null && i < a_table.rowCount; i++)
            {
                string strHook = CBaseDatabase.getItem(a_table, "Hook", i);
                if (strHook.Length > 0)
                {
                    m_functions[CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "ID", i), -1)] = new CHookCall(strHook);
                }
            }
        }

        /// <summary>
        /// Calls function a_nFunctionId for the parameter a_nParameterId (the items of its hook
        /// definition follow the parameter, or a_items when given) and returns the text the hook
        /// answers; null when the module has no such function.
        /// </summary>
        public string dispatchReturnOneCall(int a_nFunctionId, IList<ITreeItem> a_items, int a_nParameterId, IList<IDelayedOperation> a_delayedOperations)
        {
            if (!m_functions.TryGetValue(a_nFunctionId, out CHookCall hook))
            {
                return null;
            }
            CBaseParameter parameter = m_database.getParameter(a_nParameterId);
            IList<ITreeItem> items = a_items ?? hook.buildArguments(m_database, parameter);
            return hook.invoke(items, m_database, a_delayedOperations, m_database.moduleDirectory)?.ToString();
        }
    }
}
