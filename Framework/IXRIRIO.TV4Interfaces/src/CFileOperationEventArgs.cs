using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A parameter file being loaded or saved; cancel tells that the operation was given up.
    /// </summary>
    public class CFileOperationEventArgs : EventArgs
    {
        public CFileOperationEventArgs(ITroFile a_troFile)
        {
            troFile = a_troFile;
        }

        public ITroFile troFile { get; }

        public bool cancel { get; set; }
    }
}
