/*
 * Holds one list entry's name, short name and checked flag; only the checked flag raises
 * PropertyChanged, so changes to the names are not announced to listeners.
 */
using System.ComponentModel;


namespace IXRIRIO.View4
{
    public class CFilenameParameterListBoxEntry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string name
        { 
            get; 
            internal set; 
        }
        internal string shortName
        {
            get;
            set;
        }

        private bool m_bChecked = false;
        public bool isChecked
        {
            get { return m_bChecked; }
            set
            {
                m_bChecked = value;
                // Fires on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isChecked"));
            }
        }
    }
}
