using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The parameters of the module by id (table "_Parameters").
    /// </summary>
    public class CBaseParameterTable : IBaseParameterTable
    {
        public CBaseParameterTable(string a_strName)
        {
            name = a_strName;
        }

        public string name { get; }

        public IDictionary<int, IBaseParameter> parameters { get; } = new Dictionary<int, IBaseParameter>();
    }
}
