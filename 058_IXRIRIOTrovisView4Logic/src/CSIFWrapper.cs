using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Shows the screen module (SIF) of a directory and moves the values between the
     * directory's parameters and the screen module.
     **/
    public abstract class CSIFWrapper
    {
        protected CSIFWrapper(IBaseDirectory a_Directory, IApplicationInfo a_appInfo)
        {
            directory = a_Directory;
            m_appInfo = a_appInfo;
        }

        protected IApplicationInfo m_appInfo;

        /// <summary>
        /// The directory whose screen module is wrapped.
        /// </summary>
        public IBaseDirectory directory { get; private set; }

        public abstract void show(Object a_ParentControl);

        public abstract void hide();

        /// <summary>
        /// Hands the current parameter values to the screen module.
        /// </summary>
        public abstract void updateToSIF();

        /// <summary>
        /// Takes the values the screen module changed back into the parameters.
        /// </summary>
        public abstract void updateFromSIF();
    }
}
