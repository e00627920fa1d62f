using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
    /// <summary>
    /// Resolves the value a parameter takes in the current version of the module from a user table
    /// of the module database (e.g. "_VER"): a row per parameter (column "ID") and a column per
    /// version number holding the parameter's value in that version.
    /// </summary>
    public class CVersionLinkLinkResolver
    {
        private readonly string m_strTable;
        private readonly CBaseDatabase m_database;

        public CVersionLinkLinkResolver(string a_strTable, IBaseDatabase a_database)
        {
            m_strTable = a_strTable;
            m_database = (CBaseDatabase)a_database;
        }

        public int getCurrentIntValue(int a_nId)
        {
            CBaseUserTable table = m_database.getUserTable(m_strTable);
            string strVersionColumn = m_database.versionTable.currentVersionNr.ToString(CultureInfo.InvariantCulture);
            return (int)table.getValueForIndex(a_nId, strVersionColumn, table.getIndexForValue("ID", a_nId));
        }
    }
}
