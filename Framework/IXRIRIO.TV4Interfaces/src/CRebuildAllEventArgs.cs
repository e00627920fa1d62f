using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Everything shown is to be rebuilt; rebuildAllByDatabaseChange tells whether a new
    /// database (another module or version) is the cause.
    /// </summary>
    public class CRebuildAllEventArgs : EventArgs
    {
        public CRebuildAllEventArgs(bool a_bRebuildAllByDatabaseChange)
        {
            rebuildAllByDatabaseChange = a_bRebuildAllByDatabaseChange;
        }

        public bool rebuildAllByDatabaseChange { get; }
    }
}
