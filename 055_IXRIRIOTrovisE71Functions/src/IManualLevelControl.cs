using System.ComponentModel;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// this interface provides a class for level control for manually changing heating/cooling levels of a facility
    /// </summary>
    public interface IManualLevelControl : INotifyPropertyChanged
    {
        /// <summary>
        /// this property holds the latest current operation value
        /// </summary>
        public string currentOperationValue
        {
            // The operation values are strings, so the implementing class decides how a level is
            // written and parsed.
            get;
            set;
        }

        /// <summary>
        /// this property holds if setting a local operation is enabled
        /// </summary>
        public bool isLocalOperationEnabled
        {
            // Setting a property should raise PropertyChanged, because the interface extends
            // INotifyPropertyChanged for bindings.
            get;
            set;
        }

        /// <summary>
        /// this property holds if setting a remote operation is enabled
        /// </summary>
        public bool isRemoteOperationEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// this property holds the latest set remote operation
        /// </summary>
        public string remoteOperationValue
        {
            get;
            set;
        }
    }
}
