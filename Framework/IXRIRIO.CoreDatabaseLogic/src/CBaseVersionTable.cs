using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The versions of the module (table "_Versions": Nr, Name, Released) and the version that is
    /// loaded.
    /// </summary>
    public class CBaseVersionTable : IBaseVersionTable
    {
        private readonly CBaseDatabase m_database;
        private readonly int[] m_anNrs;
        private readonly string[] m_astrNames;
        private readonly bool[] m_abReleased;
        private readonly CTurboDataTable m_table;

        public CBaseVersionTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            m_table = a_table;
            int nCount = a_table == null ? 0 : a_table.rowCount;
            m_anNrs = new int[nCount];
            m_astrNames = new string[nCount];
            m_abReleased = new bool[nCount];
            for (int i = 0; i < nCount; i++)
            {
                m_anNrs[i] = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "Nr", i), i);
                m_astrNames[i] = CBaseDatabase.getItem(a_table, "Name", i);
                m_abReleased[i] = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Released", i), true);
            }
            currentVersionIndex = nCount - 1;
        }

        public int currentVersionIndex { get; private set; }

        /// <summary>
        /// The parameters of the loaded version.
        /// </summary>
        public CBaseParameterTable currentParameterTable
        {
            get { return m_database.currentParameterTable; }
        }

        public int currentVersionNr
        {
            get { return currentVersionIndex < 0 ? 0 : m_anNrs[currentVersionIndex]; }
        }

        public string currentVersionName
        {
            get { return currentVersionIndex < 0 ? "" : m_database.translate(m_astrNames[currentVersionIndex]); }
        }

        /// <summary>
        /// A further column of "_Versions" in the row of that version index; "" without it.
        /// </summary>
        public string getCurrentUserValue(int a_nIndex, string a_strColumn)
        {
            return CBaseDatabase.getItem(m_table, a_strColumn, a_nIndex);
        }

        public bool isVersionReleased(int a_nIndex)
        {
            return m_abReleased[a_nIndex];
        }

        /// <summary>
        /// Makes the version with that number the current one; false if the module has no such
        /// version.
        /// </summary>
        public bool selectVersion(int a_nVersionNr)
        {
            int nIndex = Array.IndexOf(m_anNrs, a_nVersionNr);
            if (nIndex < 0)
            {
                return false;
            }
            currentVersionIndex = nIndex;
            return true;
        }

        /// <summary>
        /// True if the module has a version with that number.
        /// </summary>
        public bool containsVersion(int a_nVersionNr)
        {
            return Array.IndexOf(m_anNrs, a_nVersionNr) >= 0;
        }

        /// <summary>
        /// After a change of version the user level must be one that the new version knows.
        /// </summary>
        public void updateUserLevelInNewVersion()
        {
            int[] anIds = m_database.currentLevelTable.ids;
            if (anIds.Length > 0 && Array.IndexOf(anIds, m_database.userLevel) < 0)
            {
                m_database.userLevel = anIds[0];
            }
        }
    }
}
