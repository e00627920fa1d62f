using System.Collections.Generic;

namespace IXRIRIO.Common
{
    /// <summary>
    /// An object that tells its state as status infos.
    /// </summary>
    public interface INotifyStatusInfo
    {
        IEnumerable<StatusInfo> GetStatusInfo();
    }
}
