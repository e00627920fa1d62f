using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The parameters of the current module version by id.
    /// </summary>
    public interface IBaseParameterTable
    {
        string name { get; }
        IDictionary<int, IBaseParameter> parameters { get; }
    }
}
