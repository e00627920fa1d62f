/*
 * Wraps a file path or resource key for display in a WPF list. Recent-file entries show the bare
 * file name and use the full path as tooltip; other entries use the stored value as a key into the
 * language resource manager. When that manager raises its language-changed event, the entry raises
 * PropertyChanged for both display properties so bound views re-read the translated text.
 */
using IXRIRIO.CommonWPFControls;
using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
namespace IXRIRIO.View4.UserTreeAddOn
{
    public class CFileNameEntry : INotifyPropertyChanged
    {
        CWPFLanguageResourceManager m_rm = null;
        public CFileNameEntry(CWPFLanguageResourceManager a_rm)
        {
            this.m_rm = a_rm;
            if (this.m_rm != null)
                this.m_rm.languageChangedEvent += m_rm_languageChangedEvent;
        }

        private void m_rm_languageChangedEvent(object sender, System.EventArgs e)
        {
            if(PropertyChanged != null)
            {
                // Property names here must match the public property names exactly, or bindings
                // will not refresh.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("fileName"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("toolTip"));
            }
        }

        public string fullFileName { get; set; }
        public bool isRecentFileNameEntry { get; set; }
        public string fileName
        {
            get
            {
                if (isRecentFileNameEntry)
                    return Path.GetFileNameWithoutExtension(fullFileName);
                // For non-recent entries, fullFileName holds a resource key, not a path.
                return m_rm.getString(fullFileName);
            }
        }
        public string toolTip
        {
            get
            {
                if (isRecentFileNameEntry)
                    return fullFileName;
                return fileName;
            }
        }

        public override bool Equals(object obj)
        {
            // Equality ignores isRecentFileNameEntry and version, so entries with the same
            // fullFileName count as duplicates in sets or lookups.
            return (obj is CFileNameEntry) && this.fullFileName == (obj as CFileNameEntry).fullFileName;
        }

        public override int GetHashCode()
        {
            return fullFileName.GetHashCode();
        }

        public int version { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
