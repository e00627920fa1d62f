using System;
using System.IO;
using System.Threading;

namespace IXRIRIO.CommonAddOn.FileWatcher
{
    /// <summary>
    /// Watches one file: when it is written, created or renamed to its name, fileChanged is raised
    /// once for the events of one save. The handlers run in the synchronization context of the
    /// thread that created the watcher (the GUI thread), if it had one. The file need not exist
    /// yet; its directory must.
    /// </summary>
    public class CFileWatcher : IDisposable
    {
        private const int QUIET_TIME = 300;

        private readonly FileSystemWatcher m_watcher;
        private readonly SynchronizationContext m_context;
        private readonly Timer m_timer;

        public CFileWatcher(string a_strFileName)
        {
            string strPath = Path.GetFullPath(a_strFileName);
            m_context = SynchronizationContext.Current;
            m_timer = new Timer(timer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
            m_watcher = new FileSystemWatcher(Path.GetDirectoryName(strPath), Path.GetFileName(strPath));
            m_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName | NotifyFilters.CreationTime;
            m_watcher.Changed += watcher_Changed;
            m_watcher.Created += watcher_Changed;
            m_watcher.Renamed += watcher_Changed;
            m_watcher.EnableRaisingEvents = true;
        }

        public event EventHandler fileChanged;

        /// <summary>
        /// Changes that follow each other within this time (ms) are reported once, after the last.
        /// </summary>
        public int suppressionTimeInMs { get; set; } = QUIET_TIME;

        public void Dispose()
        {
            m_watcher.Dispose();
            m_timer.Dispose();
        }

        /// <summary>
        /// Each event starts the quiet time again; fileChanged follows when it has passed.
        /// </summary>
        private void watcher_Changed(object a_sender, FileSystemEventArgs a_args)
        {
            m_timer.Change(suppressionTimeInMs, Timeout.Infinite);
        }

        private void timer_Elapsed(object a_state)
        {
            if (m_context != null)
            {
                m_context.Post(s => fileChanged?.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                fileChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
