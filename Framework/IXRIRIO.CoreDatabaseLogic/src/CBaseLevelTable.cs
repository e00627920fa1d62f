using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The user levels of the module (table "_Levels": ID, Name, Visible). The names are
    /// translated into the current language of the database.
    /// </summary>
    public class CBaseLevelTable : IBaseLevelTable
    {
        private readonly CBaseDatabase m_database;
        private readonly string[] m_astrNameIds;
        private readonly bool[] m_abVisible;

        public CBaseLevelTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            // A null table gives no levels, so isVisible is then false for every id.
            int nCount = a_table == null ? 0 : a_table.rowCount;
            ids = new int[nCount];
            m_astrNameIds = new string[nCount];
            m_abVisible = new bool[nCount];
            for (int i = 0; i < nCount; i++)
            {
                ids[i] = CBaseDatabase.parseInt(CBaseDatabase.getItem(a_table, "ID", i), i);
                m_astrNameIds[i] = CBaseDatabase.getItem(a_table, "Name", i);
                m_abVisible[i] = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Visible", i), true);
            }
        }

        public int[] ids { get; }

        public string[] names
        {
            // Translated on each call, so a language change shows on the next read. The order is
            // that of ids.
            get { return m_astrNameIds.Select(m_database.translate).ToArray(); }
        }

        public bool isVisible(int a_nLevelId)
        {
            // A duplicate id uses its first row. An unknown id is never visible.
            int nIndex = Array.IndexOf(ids, a_nLevelId);
            return nIndex >= 0 && m_abVisible[nIndex];
        }
    }
}
