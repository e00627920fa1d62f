/*
 * Base class for main table entries: each has a type name plus a value whose storage and checks
 * are defined by the subclass, and reports changes through PropertyChanged via onPropertyChanged.
 */
using System.ComponentModel;

namespace IXRIRIO.TWizard.DataModel
{
    public abstract class CMainTableEntry : INotifyPropertyChanged
    {
        private string m_strTypeName;

        public abstract object entryValue { get; set; }

        public string typeName {
            get{return m_strTypeName;}
            set
            {
                // Notifies only when the name actually changes.
                if (m_strTypeName != value)
                {
                    m_strTypeName = value;
                    onPropertyChanged("typeName");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }
    }
}
