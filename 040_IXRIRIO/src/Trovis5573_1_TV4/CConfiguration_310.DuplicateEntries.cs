/*
 * Resets the first item to its default value when the application is online and bit 3 (value 8) of
 * its parameter flags is clear. It always reports success.
 */
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5573_1_TV4
{
    public static partial class CConfiguration_310
    {

        #region Zu bearbeitende Funktionen

        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Both conditions must hold. An online session whose first item has flag bit 3 set
            // keeps its edited value.
            if ((a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode
                && (((int)a_data[0].parameterFlags & 8) == 0))
            {
                a_data[0].Value = a_data[0].defaultValue; // set to default -> no upload
            }

            return true;
        }
        #endregion
    }
}
