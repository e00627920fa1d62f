using System;
using IXRIRIO.CommonAddOn.FileWatcher;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Watches one file and reports its changes once they have come to rest (see
    /// CFileWatcher.suppressionTimeInMs).
    /// </summary>
    public class CAdvancedFileSystemWatcher : CFileWatcher
    {
        public CAdvancedFileSystemWatcher(string a_strFileName)
            : base(a_strFileName)
        {
            fileChanged += (s, e) => FileChanged?.Invoke(this, e);
        }

        public event EventHandler FileChanged;
    }
}
