using System.Collections;
using System.Collections.Generic;

namespace IXRIRIO.TroFileManager
{
    /// <summary>
    /// The parameter values of a parameter file by item; an item added twice keeps the last value.
    /// </summary>
    public class CTroParameterData : IEnumerable<CTroParameter>
    {
        private readonly List<CTroParameter> m_parameters = new List<CTroParameter>();
        private readonly Dictionary<string, CTroParameter> m_byItem = new Dictionary<string, CTroParameter>();

        public void add(CTroParameter a_parameter)
        {
            if (m_byItem.TryGetValue(a_parameter.troItem, out CTroParameter existing))
            {
                m_parameters[m_parameters.IndexOf(existing)] = a_parameter;
            }
            else
            {
                m_parameters.Add(a_parameter);
            }
            m_byItem[a_parameter.troItem] = a_parameter;
        }

        /// <summary>
        /// The value of the item, or null if the file holds none.
        /// </summary>
        public CTroParameter getByTroItem(string a_strTroItem)
        {
            return m_byItem.TryGetValue(a_strTroItem, out CTroParameter parameter) ? parameter : null;
        }

        public void clear()
        {
            m_parameters.Clear();
            m_byItem.Clear();
        }

        public IEnumerator<CTroParameter> GetEnumerator()
        {
            return m_parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
