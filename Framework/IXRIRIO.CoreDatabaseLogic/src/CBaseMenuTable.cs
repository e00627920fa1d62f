using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The device menu of the module (table "_Menu": Name, Visible, Separator, Button). The names
    /// are ids that the program translates.
    /// </summary>
    public class CBaseMenuTable : IBaseMenuTable
    {
        private readonly bool[] m_abVisible;
        private readonly bool[] m_abSeparator;
        private readonly bool[] m_abButton;

        public CBaseMenuTable(CTurboDataTable a_table)
        {
            // Unlike the level table, a null table is not allowed here.
            int nCount = a_table.rowCount;
            names = new string[nCount];
            m_abVisible = new bool[nCount];
            m_abSeparator = new bool[nCount];
            m_abButton = new bool[nCount];
            for (int i = 0; i < nCount; i++)
            {
                names[i] = CBaseDatabase.getItem(a_table, "Name", i);
                m_abVisible[i] = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Visible", i), true);
                m_abSeparator[i] = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Separator", i), false);
                m_abButton[i] = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Button", i), false);
            }
        }

        public string[] names { get; }

        /// <summary>
        /// The index is the row index of names. Outside that range the array access throws.
        /// </summary>
        public bool isVisible(int a_nIndex)
        {
            return m_abVisible[a_nIndex];
        }

        public bool isSeparator(int a_nIndex)
        {
            return m_abSeparator[a_nIndex];
        }

        public bool isButton(int a_nIndex)
        {
            return m_abButton[a_nIndex];
        }
    }
}
