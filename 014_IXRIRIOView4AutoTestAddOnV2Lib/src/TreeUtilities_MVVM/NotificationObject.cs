using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM
{
    /// <summary>
    /// Base of the add-on's view models and data objects: raises PropertyChanged.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged with the new value as sender.
        /// </summary>
        protected void OnPropertyValueChanged(object value, [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(value, new PropertyChangedEventArgs(propertyName));
        }
    }
}
