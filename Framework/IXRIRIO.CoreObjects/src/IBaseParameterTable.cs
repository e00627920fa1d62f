using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The parameters of the current module version by id.
    /// </summary>
    public interface IBaseParameterTable
    {
        IDictionary<int, IBaseParameter> parameters { get; }
    }
}
