/*
 * Holds one script path and derives its display name from it. Both properties raise change
 * notifications when the path changes.
 */
using System.ComponentModel;
using System.IO;

namespace IXRIRIO.ScriptingAddOn
{
    public class CScriptFileDesc : INotifyPropertyChanged
    {
        private string m_strFileName;
        public string filename
        {
            get { return m_strFileName; }
            set
            {
                // Assigning the same value raises nothing.
                if (value != m_strFileName)
                {
                    m_strFileName = value;
                    if(this.PropertyChanged != null)
                    {
                        this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(filename)));
                        // name is computed from the path, so its change is announced as well.
                        this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(name)));
                    }
                }
            }
        }

        public string name
        {
            get
            {
                // For example, "C:\s\run.py" gives "run"; a null path gives null.
                return Path.GetFileNameWithoutExtension(m_strFileName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
