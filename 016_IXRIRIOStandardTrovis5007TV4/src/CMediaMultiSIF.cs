using System;

using IXRIRIO.CoreObjects;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovisCommonSIF;

namespace IXRIRIO.StandardTrovis5007_TV4
{
    /// <summary>
    /// delivers the instance of the final SIF object that is appended to <see cref="CMediaMultiSIF"/>
    /// </summary>
    public class CMediaMultiSIF : CMultiSIF
    {
        #region Overrides

        ///-------------------------------------------------------------------
        /// <summary>
        /// this function requests appending of a media specific SIF object to <see cref="CMediaMultiSIF"/>
        /// </summary>
        /// <param name="a_multiSifComponentsInfo">
        /// contains information about SIF object
        /// </param>
        /// <returns>
        /// returns an object that supports <see cref="CBaseSIFDataCore"/>
        /// </returns>
        protected override CBaseSIFDataCore onCreateDataCoreObject(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            // Only components of this assembly are created here; any other name or type yields
            // null.
            if(a_multiSifComponentsInfo.sifAssemblyName.Equals(
                "Trovis5007_TV4.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                switch(a_multiSifComponentsInfo.sifDataCoreTypeName)
                {
                    case "CContainerDrawingSIF":
                    {
                        return new CContainerDrawingSIF();
                    }

                    case "CUserDatabaseTanksSIF":
                    {
                        return new CUserDatabaseTanksSIF();
                    }
                }
            }

            // Returning null means this factory does not create the requested component.
            return null;
        }

        #endregion
    }
}
