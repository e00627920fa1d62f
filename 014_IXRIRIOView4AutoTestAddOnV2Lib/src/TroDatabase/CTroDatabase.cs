using System.Collections.Generic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// The parameters of the module database file (table "_Parameters") by id, as the add-on reads
    /// them beside the program's database.
    /// </summary>
    public class CTroDatabase
    {
        private readonly Dictionary<int, CTroObjectParameter> m_parameters = new Dictionary<int, CTroObjectParameter>();

        public void loadFrom(string a_strFilename)
        {
            m_parameters.Clear();
            CTurboDataTable table = CTurboDataSet.createFromFile(a_strFilename).getTable("_Parameters");
            for (int i = 0; table != null && i < table.rowCount; i++)
            {
                if (int.TryParse(table.getItem("ID", i), out int nId))
                    m_parameters[nId] = new CTroObjectParameter(nId, table.containsColumn("Aspects") ? table.getItem("Aspects", i) : "");
            }
        }

        /// <summary>
        /// The parameter with that id, or null.
        /// </summary>
        public CTroObjectParameter getParameter(int a_nId)
        {
            return m_parameters.TryGetValue(a_nId, out CTroObjectParameter parameter) ? parameter : null;
        }
    }
}
