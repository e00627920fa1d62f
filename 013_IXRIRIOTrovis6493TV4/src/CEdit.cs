/*
 * Edit hooks for nominal input and input signals. EditNominalInput opens CNominalInputWindow
 * modally on device items taken from a_data, then stores the flags the window last read back into
 * a_data. PreEditInput records the input type on the CStaticControler singleton. The PostEditInput
 * wrappers later ask that controller whether a reset is due. When one is, they write a default
 * range into a_data and, for the matching input assignment, fresh limits as well.
 */
using IXRIRIO.CoreObjects;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis6493_TV4
{
    public class CEdit
    {
        public static CSimpleEditActionResult EditNominalInput(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            ((IXRIRIO.BaseResourceManager.CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);

            // The adapter comes from the application info, and the window disposes it when it
            // closes.
            IEasyCommunicationAdapter iA_easy_communication_v4 = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            CNominalInputWindow cWindow = new CNominalInputWindow(iA_easy_communication_v4);
            cWindow.Owner = System.Windows.Application.Current.MainWindow;

            // Slot 0 is not read here. Slots 1 to 6 give flag 1, flag 2, DI, W2 lock, WE lock and
            // the nominal-input target. DI and the nominal input pass their Value text; the others
            // pass their communicationItem.
            int slot = 0;
            ++slot;
            cWindow.command_Flag1 = a_data[slot].communicationItem;
            ++slot;
            cWindow.command_Flag2 = a_data[slot].communicationItem;
            ++slot;
            cWindow.command_DI = a_data[slot].Value;
            ++slot;
            cWindow.command_W2_LOCK = a_data[slot].communicationItem;
            ++slot;
            cWindow.command_WE_LOCK = a_data[slot].communicationItem;
            ++slot;
            cWindow.command_Nominal_Input = a_data[slot].Value;

            // This blocks until the window closes. The window's polling loop has kept nFlag1 and
            // nFlag2 at the last values read from the device.
            bool result = cWindow.ShowDialog().Value;

            // Only the two flag slots are written back, whatever the dialog result.
            slot = 1;
            a_data[slot].intValue = cWindow.nFlag1;
            ++slot;
            a_data[slot].intValue = cWindow.nFlag2;

            return true;
        }



        public static CSimpleActionResult PreEditInput(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // The type is stored on the shared controller singleton, which PostEditInput queries
            // after the edit.
            CStaticControler.getInstance().inputSignal.type = a_data[0].intValue;

            return true;
        }



        /// <summary>
        /// a_data layout: 0 input type, 1 assignment, 2-3 range minimum and maximum, 4-9 the six
        /// limit values. Slots past 1 are written only when the controller reports a reset for this
        /// input type.
        /// </summary>
        private static bool PostEditInput(IList<ITreeItem> a_data, AssignementXWE a_AssignementXWE)
        {
            int slot = 0;
            CSignalUniversal.TInputSignal inputType = (CSignalUniversal.TInputSignal)a_data[slot].intValue;
            ++slot;
            AssignementXWE assignement = (AssignementXWE)a_data[slot].intValue;
            ++slot;

            if (!CStaticControler.getInstance().isResetRequested(inputType))
            {
                return true;
            }

            // The controller's range is set to 0..100 and mirrored into slots 2 and 3.
            CStaticControler.getInstance().inputSignal.minimum = 0;
            CStaticControler.getInstance().inputSignal.maximum = 100;
            a_data[slot].doubleValue = CStaticControler.getInstance().inputSignal.minimum;
            ++slot;
            a_data[slot].doubleValue = CStaticControler.getInstance().inputSignal.maximum;
            ++slot;

            // Limits are reset only when the stored assignment matches the one the wrapper passed;
            // PostEditInputIN1, for example, acts only under AXWE_X_IN1_WE_IN2.
            if (assignement == a_AssignementXWE)
            {
                CStaticControler.getInstance().resetLimitsInput(inputType);
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWINT_MIN;
                ++slot;
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWINT_MAX;
                ++slot;
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWIN1;
                ++slot;
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWIN2;
                ++slot;
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWRAN_MIN;
                ++slot;
                a_data[slot].doubleValue = CStaticControler.getInstance().ValueWRAN_MAX;
                ++slot;
            }

            return true;
        }

        public static CSimpleActionResult PostEditInputIN1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return PostEditInput(a_data, AssignementXWE.AXWE_X_IN1_WE_IN2);
        }

        public static CSimpleActionResult PostEditInputIN2(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            return PostEditInput(a_data, AssignementXWE.AXWE_X_IN2_WE_IN1);
        }
    }
}
