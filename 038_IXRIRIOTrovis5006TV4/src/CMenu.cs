using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// This class contains all menu functions in IXRIRIO TV4 for Trovis 5006.
    /// </summary>
    /// 
    public class CMenu
    {

    #region public definitions

        #region methods

        /// <summary>
        /// Menu function for reseting the medium data to default
        /// </summary>
        /// <param name="a_params"> Parameters of TV4 action
        ///                        0 - MediaReset
        /// </param>
        /// 
        public static CSimpleActionResult MediaReset(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {                     
            // The adapter is fetched from the application's additional values on each call and
            // disposed once the reset write returns.
            IEasyCommunicationAdapter caer = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            // Writes an empty value to the item named by the first parameter. The call waits for
            // completion, so the adapter is only disposed afterwards.
            caer.writeSyncWithMessageQueue(a_params[0].Value, "");
            caer.Dispose();
            // Always reports success; the outcome of the write is not checked.
            return (CSimpleActionResult)true;
        }

        /// <summary>
        /// Menu function for testing a transducer on the process computer.
        /// </summary>
        /// <param name="a_params">Parameters of TV4 action
        ///                        0 - minLimitGroup
        ///                        1 - maxLimitGroup   
        ///                        2 - commandTrigger   
        ///                        3 - commandMinLimit   
        ///                        4 - commandMaxLimit   
        ///                        5 - commmandCurrent   
        /// </param>
        public static CSimpleActionResult MediaTest(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Sets the language before the window is built, so translated texts use the current
            // application language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            IEasyCommunicationAdapter caer = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            CTestWindow wnd = new CTestWindow(caer, a_applicationInfo);
            wnd.Owner = Application.Current.MainWindow;

            int i = 0;
            // The parameters are read strictly by position in the documented order. Reordering the
            // action's parameters swaps the commands the window sends.
            wnd.minLimitGroup = a_params[i++].Value;
            wnd.maxLimitGroup = a_params[i++].Value;
            wnd.commandTrigger = a_params[i++].Value;
            wnd.commandMinLimit = a_params[i++].Value;
            wnd.commandMaxLimit = a_params[i++].Value;
            wnd.commandCurrent = a_params[i++].Value;

            // The dialog result is ignored, and the action always returns true.
            bool? bDialogSuccess = wnd.ShowDialog();

            return (CSimpleActionResult)true;
        }


        /// <summary>
        /// Menu function for adjusting and calculating the transducer.
        /// </summary>
        /// <param name="a_params">Parameters of TV4 action
        ///                        0 - commandZero
        ///                        1 - commandSpan   
        ///                        2 - commandDP100   
        /// </param>
        /// 
        public static CSimpleActionResult Abgleich(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // Sets the language before the dialog is built, so its texts are translated with the
            // current language.
            CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

            IEasyCommunicationAdapter caer = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            CAdjustmentDlg wnd = new CAdjustmentDlg(caer, a_applicationInfo);
            wnd.Owner = Application.Current.MainWindow;

            int i = 0;
            // Positional reading: zero, then span, then DP100, matching the documented parameter
            // order.
            wnd.commandZero = a_params[i++].Value;
            wnd.commandSpan = a_params[i++].Value;
            wnd.commandDP100 = a_params[i++].Value;           
           
            // Runs modally over the main window. Its result is not used, and the action reports
            // success regardless.
            bool? bDialogSuccess = wnd.ShowDialog();

            return (CSimpleActionResult)true;
        }

      #endregion
    #endregion
    }
}
