using System.ComponentModel;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A property of a layout entry: its type; CProperty adds the value.
    /// </summary>
    public abstract class CBaseLayoutEngineProperty : INotifyPropertyChanged
    {
        private CPropertyType m_propertyType;

        public event PropertyChangedEventHandler PropertyChanged;

        public CPropertyType propertyType
        {
            get { return m_propertyType; }
            set
            {
                // Property types are compared by reference; setting the same instance again raises
                // nothing.
                if (m_propertyType != value)
                {
                    m_propertyType = value;
                    onPropertyChanged("propertyType");
                }
            }
        }

        protected void onPropertyChanged(string a_strProperty)
        {
            // The event is read once, so a handler removed at the same moment causes no null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }
}
