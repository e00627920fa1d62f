using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.ComponentModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib
{
    /// <summary>
    /// Auto-test add-on interface.
    /// </summary>
    public interface IAutoTestAddOnV2 : IAddOnWindow, INotifyPropertyChanged
    {       
        /// <summary>
        /// Database setter.
        /// </summary>
        /// <param name="a_database">BaseDatabase.</param>
        public void setDatabase(IBaseDatabase a_database);

        /// <summary>
        /// Addon "start parameters" setter.
        /// </summary>
        /// <param name="a_value">(parameter name, value) dictionary.</param>
        public void SetOtherSetting(Dictionary<string, string> a_value);

        /// <summary>
        /// Callback being invoked when all add-ons are completely started.
        /// </summary>
        /// <param name="a_value">Callback value.</param>
        public void HandleStartAddOnsCompleted(object a_value);
    }
}
