using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.UserDatabase;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisCommonSIF;
using System;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// The multi application SIF for all media applications.
    /// </summary>
    public class CMediaMultiSIF_WPFTabGUI : CMultiSIF_WPFTabGUI
    {
        /// <summary>
        /// Create GUI child.
        /// </summary>
        /// <param name="a_multiSifComponentsInfo">The multi SIF components information.</param>
        /// <returns>The newly created GUI child.</returns>
        protected override IfSIF4GUI onCreateGuiChild(CMultiSIFComponentsInfo a_multiSifComponentsInfo)
        {
            // Only GUI types from Trovis5007_TV4.dll are created here; for any other assembly or
            // an unknown type name the result is null.
            if (a_multiSifComponentsInfo.sifAssemblyName.Equals("Trovis5007_TV4.dll", StringComparison.InvariantCultureIgnoreCase))
            {
                switch (a_multiSifComponentsInfo.sifGuiTypeName)
                {
                    case "CContainerDrawingSIF_WPFGUI":
                        return new CContainerDrawingSIF_WPFGUI();
                    case "CUserDatabaseTanksSIF_WPFGUI":
                        return new CUserDatabaseTanksSIF_WPFGUI();
                }
            }

            return null;
        }
    }
}
