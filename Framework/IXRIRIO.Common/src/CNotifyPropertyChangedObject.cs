using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.Common
{
    /// <summary>
    /// Base of the objects that views bind to: tells the bindings which property changed.
    /// </summary>
    public abstract class CNotifyPropertyChangedObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void raisePropertyChangedEvent(string a_strPropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strPropertyName));
        }

        /// <summary>
        /// Sets the field and tells the bindings; false (and no event) when the value is the same.
        /// </summary>
        protected bool setProperty<T>(ref T a_field, T a_value, [CallerMemberName] string a_strPropertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(a_field, a_value))
            {
                return false;
            }
            a_field = a_value;
            raisePropertyChangedEvent(a_strPropertyName);
            return true;
        }
    }
}
