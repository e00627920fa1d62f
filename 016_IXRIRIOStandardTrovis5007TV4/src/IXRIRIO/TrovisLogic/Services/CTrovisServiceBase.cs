using System;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisLogic.Services
{
    /// <summary>
    /// Base class for the classes encapulating the service.
    /// </summary>
    public abstract class CTrovisServiceBase
    {
        /// <summary>
        /// Gets the application information.
        /// </summary>
        /// <value>The application information.</value>
        protected IApplicationInfo applicationInfo
        {
            get;
        }

        /// <summary>
        /// Gets the application remote control.
        /// </summary>
        /// <value>The application remote control.</value>
        protected IApplicationRemoteControl applicationRemoteControl
        {
            get;
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="a_applicationInfo">The application information.</param>
        public CTrovisServiceBase(IApplicationInfo a_applicationInfo)
        {
            // The null check must come before the lookup below, which dereferences the argument.
            applicationInfo = a_applicationInfo ?? throw new ArgumentNullException("The IApplicationInfo argument may not be null!");
            // The cast fails with an InvalidCastException if the stored value is not of that type;
            // a missing entry yields null here and only fails when online mode is queried.
            applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        }

        #endregion
    }
}
