/*
 * Provides static callbacks that validate, convert or adjust device parameters, plus enum lookups
 * for controller modes, output assignments and digital-output assignments. Each callback receives
 * a list of tree items and the application info. Most callbacks read their arguments by position
 * in the item list, so the caller's layout fixes what each index means. globalPreWrite and
 * globalPostWrite reach the device through an adapter taken from the application info: they attach
 * handlers, start an asynchronous read or write, then block on a shared AutoResetEvent until a
 * handler stores the outcome in static fields and signals. Because those fields are static and
 * shared, every readAsync or writeAsync here is followed by its own WaitOne before the next
 * request reuses them.
 */
namespace IXRIRIO.Trovis6495_TV4
{
    using IXRIRIO.CoreObjects;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Has no instance state; every member is static, and the communication handlers are attached
    /// and detached around each request rather than kept attached.
    /// </summary>
    public class CMain
    {
        // We need finer control and provide our own synchronization objects
        private static AutoResetEvent m_commEvent = new AutoResetEvent(false);

        // Is set in the events to communicate the read result
        private static bool m_bCommResult = false;
        /// <summary>
        /// Last integer delivered by a read handler; in globalPreWrite its low eight bits are read
        /// as four two-bit switch positions, and later the watchdog value.
        /// </summary>
        private static int m_nReadData = 0;

        //values = the parameters of the combobox parameter2
        public enum TOperatingControl
        {
            /// <summary>
            /// getCountControlLoops maps these values to loop counts and isControlRatio picks out 2
            /// and 6; any number outside 0 to 6 makes getCountControlLoops throw.
            /// </summary>
            REGELUNGSART_NONE = 0,
            REGELUNGSART_1X_FESTWERT_FOLGE = 1,
            REGELUNGSART_VERHAELTNISREGELUNG = 2,
            REGELUNGSART_KASKADENREGELUNG = 3,
            REGELUNGSART_BEGRENZUNGSREGELUNG = 4,
            REGELUNGSART_2X_FESTWERT_FOLGEREGELUNG = 5,
            REGELUNGSART_VERHAELTNISREGELUNG_UND_REGLER = 6
        }

        //values = the parameters of the combobox parameter3
        public enum TOutputAssignement
        {
            /// <summary>
            /// getAOAssignedController groups these by controller: 0 for off, constant and the
            /// generated waveforms 40 to 46, 1 for the R1 items and C1M2, 2 for the R2 items and
            /// 37, and 3 for the two MIX values.
            /// </summary>
            OUTPUT_ASSIGNEMENT_AUS = 0,
            OUTPUT_ASSIGNEMENT_R1_REGLER_1_AUSGANG_Y = 1,
            OUTPUT_ASSIGNEMENT_R2_REGLER_2_AUSGANG_Y = 2,
            OUTPUT_ASSIGNEMENT_C1M2 = 3,
            OUTPUT_ASSIGNEMENT_KONSTANTER_STELLWERT = 4,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_PV_VOR_FILTER = 5,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_PV_NACH_FUNKTIONALISIERUNG = 6,
            OUTPUT_ASSIGNEMENT_R1_ISTWERT_PV0 = 7,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_SPE_VOR_FILTER = 8,
            OUTPUT_ASSIGNEMENT_R1_EINANG_SPE_NACH_FUNKTIONALISIERUNG = 9,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_DV_VOR_FILTER = 10,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_DV_NACH_FUNKTIONALISIERUNG = 11,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_TR1_VOR_FILTER = 12,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_TR1_NACH_FUNKTIONALISIERUNG = 13,
            OUTPUT_ASSIGNEMENT_R1_EINGANG_FB1_VOR_FILTER = 14,
            OUTPUT_ASSIGNEMENT_R1_SIGNAL_A1 = 15,
            OUTPUT_ASSIGNEMENT_R1_SIGNAL_B1 = 16,
            OUTPUT_ASSIGNEMENT_R1_SOLLWERT_SP0 = 17,
            OUTPUT_ASSIGNEMENT_R1_REGELDIFFERENZ_E1 = 18,
            OUTPUT_ASSIGNEMENT_R1_REGELDIFFERENZ_E1_BETRAG = 19,
            OUTPUT_ASSIGNEMENT_R1_SOLLVERHAELTNIS_SPR = 20,
            OUTPUT_ASSIGNEMENT_R1_ISTVERHAELTNIS_PVR = 21,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_PV2_VOR_FILTER = 22,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_PV2_NACH_FUNKTIONALISIERUNG = 23,
            OUTPUT_ASSIGNEMENT_R2_ISTWERT_PV0 = 24,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_SPE_VOR_FILTER = 25,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_SPE_NACH_FUNKTIONALISIERUNG = 26,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_DV2_VOR_FILTER = 27,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_DV2_NACH_FUNKTIONALISIERUNG = 28,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_TR2_VOR_FILTER = 29,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_TR2_NACH_FUNKTIONALISIERUNG = 30,
            OUTPUT_ASSIGNEMENT_R2_EINGANG_FB2_VOR_FILTER = 31,
            OUTPUT_ASSIGNEMENT_R2_SIGNAL_A2 = 32,
            OUTPUT_ASSIGNEMENT_R2_SIGNAL_B2 = 33,
            OUTPUT_ASSIGNEMENT_R2_SOLLWERT_SP0 = 34,
            OUTPUT_ASSIGNEMENT_R2_REGELDIFFERENZ_E2 = 35,
            OUTPUT_ASSIGNEMENT_R2_REGELDIFFERENZ_E2_BETRAG = 36,
            OUTPUT_ASSIGNEMENT_AUSGANG_FUEHRUNGSREGLER_YM = 37,
            OUTPUT_ASSIGNEMENT_MIX_1 = 38,
            OUTPUT_ASSIGNEMENT_MIX_2 = 39,
            OUTPUT_ASSIGNEMENT_RECTANGLE = 40,
            OUTPUT_ASSIGNEMENT_TRIANGLE = 41,
            OUTPUT_ASSIGNEMENT_RAMP_UP = 42,
            OUTPUT_ASSIGNEMENT_RAMP_DOWN = 43,
            OUTPUT_ASSIGNEMENT_RAMP_UP2 = 44,
            OUTPUT_ASSIGNEMENT_RAMP_DOWN2 = 45,
            OUTPUT_ASSIGNEMENT_SINUS = 46
        }

        //values = the parameters of the combobox parameter10/11
        public enum TOutputSignal
        {
            /// <summary>
            /// is3Step and setVisibilitySODO treat 1, 2, 5 and 6 as three-step outputs and 3 and 4
            /// as PWM outputs; 0 means the output is not used.
            /// </summary>
            OUTPUT_SIGNAL_NO = 0,
            OUTPUT_SIGNAL_3STEP_INT = 1,
            OUTPUT_SIGNAL_3STEP_EXT = 2,
            OUTPUT_SIGNAL_2PWM_PLUS = 3,
            OUTPUT_SIGNAL_2PWM_MINUS = 4,
            OUTPUT_SIGNAL_3STEP_PWM_INT = 5,
            OUTPUT_SIGNAL_3STEP_PWM_EXT = 6
        }

        //values = the parameters of the combobox parameter20/21
        public enum TOutputSignalDO5
        {
            /// <summary>
            /// Values 0 to 15 are the same as in TOutputSignalDO6; only 16 to 18 differ, and
            /// setVisibilitySODO compares against exactly those.
            /// </summary>
            DO_ASSIGN_NO = 0,
            DO_ASSIGN_DI1 = 1,
            DO_ASSIGN_DI2 = 2,
            DO_ASSIGN_DI3 = 3,
            DO_ASSIGN_DI4 = 4,
            DO_ASSIGN_ERROR_SENSOR = 5,
            DO_ASSIGN_ERROR_COMMUNICATION = 6,
            DO_ASSIGN_CASCADE_OPENED = 7,
            DO_ASSIGN_C1_AUTO = 8,
            DO_ASSIGN_C1_HAND = 9,
            DO_ASSIGN_C1_EXT_SP_ACTIVE = 10,
            DO_ASSIGN_C1_EXT_Y_ACTIVE = 11,
            DO_ASSIGN_C2_AUTO = 12,
            DO_ASSIGN_C2_HAND = 13,
            DO_ASSIGN_C2_EXT_SP_ACTIVE = 14,
            DO_ASSIGN_C2_EXT_Y_ACTIVE = 15,
            DO_ASSIGN_3STEP_SO1_DO1 = 16,
            DO_ASSIGN_3STEP_SO2_DO3 = 17,
            DO_ASSIGN_2PWM_SO1_DO1 = 18
        }

        //values = the parameters of the combobox parameter22/23
        public enum TOutputSignalDO6
        {
            /// <summary>
            /// Shares 0 to 15 with TOutputSignalDO5; 16 to 18 name different outputs here.
            /// </summary>
            DO_ASSIGN_NO = 0,
            DO_ASSIGN_DI1 = 1,
            DO_ASSIGN_DI2 = 2,
            DO_ASSIGN_DI3 = 3,
            DO_ASSIGN_DI4 = 4,
            DO_ASSIGN_ERROR_SENSOR = 5,
            DO_ASSIGN_ERROR_COMMUNICATION = 6,
            DO_ASSIGN_CASCADE_OPENED = 7,
            DO_ASSIGN_C1_AUTO = 8,
            DO_ASSIGN_C1_HAND = 9,
            DO_ASSIGN_C1_EXT_SP_ACTIVE = 10,
            DO_ASSIGN_C1_EXT_Y_ACTIVE = 11,
            DO_ASSIGN_C2_AUTO = 12,
            DO_ASSIGN_C2_HAND = 13,
            DO_ASSIGN_C2_EXT_SP_ACTIVE = 14,
            DO_ASSIGN_C2_EXT_Y_ACTIVE = 15,
            DO_ASSIGN_3STEP_SO1_DO2 = 16,
            DO_ASSIGN_3STEP_SO2_DO4 = 17,
            DO_ASSIGN_2PWM_SO2_DO3 = 18

        }

        /// <summary>
        /// Treats an empty text in the first item as "nothing selected" by setting its integer
        /// value to -1; the bool true converts to CSimpleActionResult, so validation always passes.
        /// </summary>
        public static CSimpleActionResult GlobalValidate(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            if (a_data[0].Value == "")
            {
                a_data[0].intValue = -1;
            }
            return true;
        }

        /// <summary>
        /// Gets the number of control loops the given control mode.
        /// </summary>
        /// <param name="a_nControlMode">Control mode</param>
        /// <returns>Number of control loops involved</returns>
        public static int getCountControlLoops(TOperatingControl a_nControlMode)
        {
            // Returns 0 for no control, 1 for modes 1 and 2, and 2 for modes 3 to 6; a cast
            // integer outside 0 to 6 reaches the default and throws ArgumentOutOfRangeException.
            switch (a_nControlMode)
            {
                default:
                    throw new System.ArgumentOutOfRangeException("Main", "Unknown output assignement.");
                case TOperatingControl.REGELUNGSART_NONE:
                    return 0;
                case TOperatingControl.REGELUNGSART_1X_FESTWERT_FOLGE:
                    return 1;
                case TOperatingControl.REGELUNGSART_VERHAELTNISREGELUNG:
                    return 1;
                case TOperatingControl.REGELUNGSART_KASKADENREGELUNG:
                    return 2;
                case TOperatingControl.REGELUNGSART_BEGRENZUNGSREGELUNG:
                    return 2;
                case TOperatingControl.REGELUNGSART_2X_FESTWERT_FOLGEREGELUNG:
                    return 2;
                case TOperatingControl.REGELUNGSART_VERHAELTNISREGELUNG_UND_REGLER:
                    return 2;
            }
        }

        /// <summary>
        /// Gets the controller which represents the given assignement
        /// </summary>
        /// <param name="a_nAssignement">Assignement</param>
        /// <returns>Assigned controller</returns>
        public static int getAOAssignedController(TOutputAssignement a_nAssignement)
        {
            // Returns 0 for assignments tied to no controller, 1 or 2 for the controller they read
            // from, and 3 for the mixed outputs; values above 46 throw.
            switch (a_nAssignement)
            {
                default:
                    throw new System.ArgumentOutOfRangeException("Main", "Unknown output assignement.");
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_AUS:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_KONSTANTER_STELLWERT:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_RECTANGLE:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_TRIANGLE:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_RAMP_UP:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_RAMP_DOWN:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_RAMP_UP2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_RAMP_DOWN2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_SINUS:
                    return 0;

                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_REGLER_1_AUSGANG_Y:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_C1M2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_PV_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_PV_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_ISTWERT_PV0:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_SPE_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINANG_SPE_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_DV_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_DV_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_TR1_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_TR1_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_EINGANG_FB1_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_SIGNAL_A1:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_SIGNAL_B1:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_SOLLWERT_SP0:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_REGELDIFFERENZ_E1:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_REGELDIFFERENZ_E1_BETRAG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_SOLLVERHAELTNIS_SPR:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R1_ISTVERHAELTNIS_PVR:
                    return 1;

                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_REGLER_2_AUSGANG_Y:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_PV2_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_PV2_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_ISTWERT_PV0:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_SPE_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_SPE_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_DV2_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_DV2_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_TR2_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_TR2_NACH_FUNKTIONALISIERUNG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_EINGANG_FB2_VOR_FILTER:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_SIGNAL_A2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_SIGNAL_B2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_SOLLWERT_SP0:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_REGELDIFFERENZ_E2:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_R2_REGELDIFFERENZ_E2_BETRAG:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_AUSGANG_FUEHRUNGSREGLER_YM:
                    return 2;

                case TOutputAssignement.OUTPUT_ASSIGNEMENT_MIX_1:
                case TOutputAssignement.OUTPUT_ASSIGNEMENT_MIX_2:
                    return 3;
            }
        }

        /// <summary>
        /// True only for mode 2 and mode 6; every other mode, including unknown numbers, gives
        /// false.
        /// </summary>
        public static bool isControlRatio(TOperatingControl a_nControlMode)
        {
            if (a_nControlMode == TOperatingControl.REGELUNGSART_VERHAELTNISREGELUNG ||
                a_nControlMode == TOperatingControl.REGELUNGSART_VERHAELTNISREGELUNG_UND_REGLER)
                return true;

            return false;
        }

        /// <summary>
        /// Checks whether a selected input signal fits a two-bit switch position: signals 1 to 4
        /// need position 0, signal 5 fits any position, and signals 6 to 11 need position 3. For
        /// example (3, 7) gives true, (0, 7) gives false, and (1, 5) gives true.
        /// </summary>
        private static bool isInputSignalValid(int a_nSwitchPosition, int a_nInputSignal)
        {
            switch (a_nInputSignal)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    if (a_nSwitchPosition == 0)
                        return true;
                    break;

                case 5:
                    return true;

                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    if (a_nSwitchPosition == 3)
                        return true;
                    break;

                // Signal 0 and anything above 11 land here, so a caller must never pass an unset
                // selection.
                default:
                    throw new ArgumentOutOfRangeException("CMain.isInputSignalValid", "unknown input signal.");
            }

            return false;
        }

        /// <summary>
        /// Checks the selected signal input is the same as the desired position of the switch on the devices
        /// </summary>
        /// <param name="a_data">Information about treeitems</param>
        /// <param name="a_info">Application specific information</param>
        /// <param name="a_delayedOperations">A list of actions that should be called after the write process again</param>
        /// <returns>True, if the signal input is equal to the desired position of the switch</returns>
        public static CSimpleActionResult globalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Only devices whose protocol table names the library SdcSSP5GUI are checked; for any
            // other library the write goes ahead unchanged.
            if (a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI")
            {
                return true;
            }

            IEasyCommunicationAdapter communication = null;

            try
            {
                // The last eleven items form a fixed block starting here; all items before it are
                // the parameters being written. With 15 items the start is 4: items 0 to 3 are the
                // parameters, 4 and 5 a name and value to write, 6 the item to read, 7 to 10 the
                // four inputs, 11 the mismatch text, 12 the watchdog, 13 the watchdog question and
                // 14 a marker for the question.
                int nAudHyperlinkStartIndex = a_data.Count - 11;

                // The adapter comes from the application info and is disposed in the finally block
                // below, so it is used for this call only.
                communication = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                // The result is cleared before the handlers are attached, so a call that ends
                // without a read event counts as a failure.
                m_bCommResult = false;
                communication.errorResultEvent += communication_errorResultEvent;
                communication.readAsyncResultEvent += communication_readAsyncResultEvent;

                // Reads the item named in the block and blocks until either the read handler or
                // the error handler signals; an error makes the whole write abort.
                communication.readAsync(a_data[nAudHyperlinkStartIndex + 2].Value);
                m_commEvent.WaitOne();

                if (!m_bCommResult)
                    return false;

                //Signaleingang 1
                bool isSameSignal = true;

                // Copies the leading parameters so Contains can tell whether each input item is
                // among the values being written; inputs that are not written are not checked.
                ITreeItem[] otherBaseParameters = new ITreeItem[nAudHyperlinkStartIndex];
                for (int n = 0; n < nAudHyperlinkStartIndex; n++)
                {
                    otherBaseParameters[n] = a_data[n];
                }

                ITreeItem input1 = a_data[nAudHyperlinkStartIndex + 3];
                ITreeItem input2 = a_data[nAudHyperlinkStartIndex + 4];
                ITreeItem input3 = a_data[nAudHyperlinkStartIndex + 5];
                ITreeItem input4 = a_data[nAudHyperlinkStartIndex + 6];

                if (otherBaseParameters.Contains(input1))
                {
                    // Each input takes two bits of the read value. For example 195 (binary
                    // 11000011) gives positions 3, 0, 0 and 3 for inputs 1 to 4.
                    isSameSignal = isInputSignalValid(m_nReadData & 3, input1.intValue);
                }

                // Once one input fails, the later inputs are not checked, so the first mismatch
                // decides the result.
                if (isSameSignal)
                {
                    if (otherBaseParameters.Contains(input2))
                    {
                        isSameSignal = isInputSignalValid((m_nReadData >> 2) & 3, input2.intValue);
                    }
                }

                if (isSameSignal)
                {
                    if (otherBaseParameters.Contains(input3))
                    {
                        isSameSignal = isInputSignalValid((m_nReadData >> 4) & 3, input3.intValue);
                    }
                }

                if (isSameSignal)
                {
                    if (otherBaseParameters.Contains(input4))
                    {
                        isSameSignal = isInputSignalValid((m_nReadData >> 6) & 3, input4.intValue);
                    }
                }

                if (!isSameSignal)
                {
                    //inform the user that the input signals do not match the switch positions
                    IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_info.getAdditionalValue("MessageBoxProvider");
                    // The warning text comes from the item at start+7; after the user confirms it,
                    // the write is refused.
                    messageBoxProvider.Show(a_data[nAudHyperlinkStartIndex + 7].Value, a_info.applicationTitle, ProviderMessageBoxButtons.OK,
                     ProviderMessageBoxIcon.Warning);

                    return false;
                }

                //Watchdog
                ITreeItem input5 = a_data[nAudHyperlinkStartIndex + 8];
                // The watchdog is read from the device only when its item is not among the values
                // being written.
                if (!otherBaseParameters.Contains(input5))
                {
                    communication.readAsync(input5.communicationItem);
                    m_commEvent.WaitOne();

                    if (!m_bCommResult)
                        return false;

                    // A watchdog on the device that differs from the item's value leads to the
                    // question below, unless the marker item is being written, in which case the
                    // write continues without asking.
                    if (m_nReadData != input5.intValue)
                    {
                        //ask the user whether he wants to change the watchdog
                        ITreeItem input6 = a_data[nAudHyperlinkStartIndex + 10];
                        if (!otherBaseParameters.Contains(input6))
                        {
                            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_info.getAdditionalValue("MessageBoxProvider");
                            var result = messageBoxProvider.Show(a_data[nAudHyperlinkStartIndex + 9].Value, a_info.applicationTitle,
                             ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2);

                            // Button2 is the default, so pressing Enter cancels; any answer other
                            // than OK stops the write.
                            if (result != ProviderMessageBoxResultEx.OK)
                                return false;
                        }
                    }
                }

                //write the respective tree items
                if (nAudHyperlinkStartIndex > 1)
                {
                    // Reached only when at least two leading items come before the block; the name
                    // and value at start and start+1 are written, and the write result becomes the
                    // method's result.
                    string sName = a_data[nAudHyperlinkStartIndex].Value;
                    string sValue = a_data[nAudHyperlinkStartIndex + 1].Value;

                    m_bCommResult = false;
                    // The write handler is attached only for this one write and removed right
                    // after the wait, so it does not stay attached into later calls.
                    communication.writeAsyncResultEvent += communication_writeAsyncResultEvent;
                    communication.writeAsync(sName, sValue);
                    m_commEvent.WaitOne();
                    communication.writeAsyncResultEvent -= communication_writeAsyncResultEvent;

                    return m_bCommResult;
                }

                return true;
            }
            finally
            {
                // Runs on every exit after the try begins, including the early false returns, so
                // the read and error handlers never outlive the call.
                communication.readAsyncResultEvent -= communication_readAsyncResultEvent;
                communication.errorResultEvent -= communication_errorResultEvent;
                communication?.Dispose();
            }
        }

        /// <summary>
        /// Write the respective tree items after the write process
        /// </summary>
        /// <param name="a_data">Information about treeitems</param>
        /// <param name="a_info">Application specific information</param>
        /// <param name="a_delayedOperations">A list of actions that should be called after the write process again</param>
        /// <returns></returns>
        public static CSimpleActionResult globalPostWrite(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Uses the same library check as globalPreWrite; other libraries return at once.
            if (a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI")
            {
                return true;
            }

            IEasyCommunicationAdapter communication = null;

            try
            {
                // The last two items are a name and a value. With 4 items the start is 2, so
                // a_data[2] is written with a_data[3]; with 3 items or fewer nothing is written.
                int nAudHyperlinkStartIndex = a_data.Count - 2;
                if (nAudHyperlinkStartIndex > 1)
                {
                    string sName = a_data[nAudHyperlinkStartIndex].Value;
                    string sValue = a_data[nAudHyperlinkStartIndex + 1].Value;

                    // The adapter is fetched only when a write takes place, so in the other case
                    // communication stays null and the null-conditional Dispose below skips it.
                    communication = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                    m_bCommResult = false;
                    communication.writeAsyncResultEvent += communication_writeAsyncResultEvent;
                    communication.errorResultEvent += communication_errorResultEvent;

                    communication.writeAsync(sName, sValue);
                    // The wait ends on either the write or the error event; the recorded outcome
                    // is not consulted, and the method returns true either way.
                    m_commEvent.WaitOne();

                    communication.errorResultEvent -= communication_errorResultEvent;
                    communication.writeAsyncResultEvent -= communication_writeAsyncResultEvent;
                }

                return true;
            }
            finally
            {
                communication?.Dispose();
            }
        }

        /// <summary>
        /// Stores the read integer before signaling, so the waiting method sees both the success
        /// flag and the data when WaitOne returns.
        /// </summary>
        private static void communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_bCommResult = true;
            m_nReadData = a_ReadEventArgs.intValue;
            m_commEvent.Set();
        }

        /// <summary>
        /// Signals with a false result, so the waiting method returns false instead of blocking.
        /// </summary>
        private static void communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_bCommResult = false;
            m_commEvent.Set();
        }

        /// <summary>
        /// Carries no data; it only marks the write as successful and wakes the waiter.
        /// </summary>
        private static void communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_bCommResult = true;
            m_commEvent.Set();
        }

        /// <summary>
        /// True for 1, 2, 5 and 6; the PWM outputs 3 and 4, the value 0 and unknown values give
        /// false.
        /// </summary>
        public static bool is3Step(TOutputSignal a_nSO)
        {
            switch (a_nSO)
            {
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_EXT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_EXT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Expects eight items in order: the two output signals SO1 and SO2, the DO5 and DO6
        /// assignments, then four items whose item_writeable flag is recomputed here. Every other
        /// flag bit on those four items is kept.
        /// </summary>
        public static CSimpleActionResult setVisibilitySODO(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            //Read a_data
            int nIndex = 0;
            TOutputSignal outputSignalSO1Na = (TOutputSignal)a_data[nIndex].intValue;
            nIndex++;
            TOutputSignal outputSignalSO2Nb = (TOutputSignal)a_data[nIndex].intValue;
            nIndex++;
            TOutputSignalDO5 outputSignalSO1Do1 = (TOutputSignalDO5)a_data[nIndex].intValue;
            nIndex++;
            TOutputSignalDO6 outputSignalSO1Do2 = (TOutputSignalDO6)a_data[nIndex].intValue;
            nIndex++;

            //Calculate from outputSignalSO1Na & outputSignalSO2Nb, whether the outputSignalSO1Do1 or the outputSignalSO1Do2 or both show
            bool isSO1Visible = false;
            // SO1 counts as in use for any signal from 1 to 6, and as three-step only for 1, 2, 5
            // and 6; numbers outside the enum leave both flags false.
            bool is3StepSO1 = false;
            switch (outputSignalSO1Na)
            {
                case TOutputSignal.OUTPUT_SIGNAL_NO:
                    break;
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_EXT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_EXT:
                    isSO1Visible = true;
                    is3StepSO1 = true;
                    break;
                case TOutputSignal.OUTPUT_SIGNAL_2PWM_PLUS:
                case TOutputSignal.OUTPUT_SIGNAL_2PWM_MINUS:
                    isSO1Visible = true;
                    break;
            }

            bool isSO2Visible = false;
            bool is3StepSO2 = false;
            switch (outputSignalSO2Nb)
            {
                case TOutputSignal.OUTPUT_SIGNAL_NO:
                    break;
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_EXT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_INT:
                case TOutputSignal.OUTPUT_SIGNAL_3STEP_PWM_EXT:
                    isSO2Visible = true;
                    is3StepSO2 = true;
                    break;
                case TOutputSignal.OUTPUT_SIGNAL_2PWM_PLUS:
                case TOutputSignal.OUTPUT_SIGNAL_2PWM_MINUS:
                    isSO2Visible = true;
                    break;
            }

            //Read TreeItemFlags
            TTreeItemFlags flagSODO1 = a_data[nIndex].treeItemFlags;
            nIndex++;
            TTreeItemFlags flagSPDO2 = a_data[nIndex].treeItemFlags;
            nIndex++;
            TTreeItemFlags flagSODO3 = a_data[nIndex].treeItemFlags;
            nIndex++;
            TTreeItemFlags flagSODO4 = a_data[nIndex].treeItemFlags;
            nIndex++;

            //Prepare
            flagSODO1 &= ~TTreeItemFlags.item_writeable;
            // All four items start without item_writeable, and the rules below add it back where
            // they apply.
            flagSPDO2 &= ~TTreeItemFlags.item_writeable;
            flagSODO3 &= ~TTreeItemFlags.item_writeable;
            flagSODO4 &= ~TTreeItemFlags.item_writeable;

            //Change the TreeItemFlags, with regard to the outputSignalSO1Na, outputSignalSO2Nb, outputSignalSO1Do1 & outputSignalSO1Do2
            if (isSO1Visible)
            {
                // DO1 is writable when SO1 is unused, or when SO1 is in use and the DO5 choice is
                // 16 or 18. For example, SO1 = 1 with DO5 = 16 makes DO1 writable, but DO5 = 8
                // leaves it read-only.
                if (outputSignalSO1Do1 == TOutputSignalDO5.DO_ASSIGN_3STEP_SO1_DO1)
                {
                    flagSODO1 |= TTreeItemFlags.item_writeable;
                }
                if (outputSignalSO1Do1 == TOutputSignalDO5.DO_ASSIGN_2PWM_SO1_DO1)
                {
                    flagSODO1 |= TTreeItemFlags.item_writeable;
                }
            }
            else
            {
                flagSODO1 |= TTreeItemFlags.item_writeable;
            }

            // DO2 is writable when SO1 is not three-step (so also for SO1 = 3 or 4), or when it is
            // three-step and the DO6 choice is 16.
            if (is3StepSO1)
            {
                if (outputSignalSO1Do2 == TOutputSignalDO6.DO_ASSIGN_3STEP_SO1_DO2)
                {
                    flagSPDO2 |= TTreeItemFlags.item_writeable;
                }
            }
            else
            {
                flagSPDO2 |= TTreeItemFlags.item_writeable;
            }

            // With SO2 in use, DO3 becomes writable if the DO5 item (index 2) equals 17 or the DO6
            // item (index 3) equals 18; with SO2 unused it is always writable.
            if (isSO2Visible)
            {
                if (outputSignalSO1Do1 == TOutputSignalDO5.DO_ASSIGN_3STEP_SO2_DO3)
                {
                    flagSODO3 |= TTreeItemFlags.item_writeable;
                }
                if (outputSignalSO1Do2 == TOutputSignalDO6.DO_ASSIGN_2PWM_SO2_DO3)
                {
                    flagSODO3 |= TTreeItemFlags.item_writeable;
                }
            }
            else
            {
                flagSODO3 |= TTreeItemFlags.item_writeable;
            }

            // When SO2 is three-step, DO4 is writable only if the DO6 item equals 17; otherwise it
            // is always writable.
            if (is3StepSO2)
            {
                if (outputSignalSO1Do2 == TOutputSignalDO6.DO_ASSIGN_3STEP_SO2_DO4)
                {
                    flagSODO4 |= TTreeItemFlags.item_writeable;
                }
            }
            else
            {
                flagSODO4 |= TTreeItemFlags.item_writeable;
            }

            //Write TreeItemFlags
            nIndex = nIndex - 4;
            // Steps back to index 4 so the new flags are written to the same four items they were
            // read from.
            a_data[nIndex].treeItemFlags = flagSODO1;
            nIndex++;
            a_data[nIndex].treeItemFlags = flagSPDO2;
            nIndex++;
            a_data[nIndex].treeItemFlags = flagSODO3;
            nIndex++;
            a_data[nIndex].treeItemFlags = flagSODO4;
            nIndex++;

            return true;
        }

        /// <summary>
        /// Layout: two values to compare, a tuple count, then for each tuple an entry count, a
        /// value and that many target items. For example [2, 2, 2, 2, 5.0, A, B, 1, 0.0, C] sets A
        /// and B to 5.0 and C to 0.0.
        /// </summary>
        public static CSimpleActionResult MathIfEqualSetEx(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            int nIndex = 0;
            double s1 = a_data[nIndex].doubleValue;
            nIndex++;
            double s2 = a_data[nIndex].doubleValue;
            nIndex++;

            // The comparison is exact on doubles, so values that differ only by rounding count as
            // different, and nothing after index 1 is read.
            if (s1 == s2)
            {
                int conditionTuples = a_data[nIndex].intValue;
                nIndex++;

                // The index only moves forward, so each tuple must be exactly as long as its entry
                // count says, or later tuples read the wrong items.
                for (int conditionTupleNum = 0; conditionTupleNum < conditionTuples; conditionTupleNum++)
                {
                    int entriesInTuple = a_data[nIndex].intValue;
                    nIndex++;

                    double value = a_data[nIndex].doubleValue;
                    nIndex++;

                    for (int entryNum = 0; entryNum < entriesInTuple; entryNum++)
                    {
                        a_data[nIndex].doubleValue = value;
                        nIndex++;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Updates the settings for previous device versions.
        /// </summary>
        /// <param name="a_data">Information about treeitems</param>
        /// <param name="a_info">Application specific information</param>
        /// <param name="a_delayedOperations">A list of actions that should be called after the write process again</param>
        /// <returns>True on success, otherwise false</returns>
        public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Sets the language first so the conversion message below is shown in the
            // application's language.
            CStaticLanguage.rm.setLanguage(a_info.language);
            bool isChanged = false;

            int nIndex = 0;
            // Layout: item 0 is the target version, item 1 the current version, items 3 to 6 are
            // two key/value pairs, and items from 7 onward are the values moved between slots.
            // Only crossing the threshold of 120 in either direction changes anything.
            int newVersionIndex = a_data[nIndex].intValue;
            nIndex = nIndex + 1;
            int oldVersionIndex = a_data[nIndex].intValue;
            nIndex = nIndex + 1;

            // Going below 120: each item at an odd index from 7 is copied one slot up. With 11
            // items, 7 goes to 8 and 9 goes to 10, and the loop ends at 11.
            if (newVersionIndex < 120 && oldVersionIndex >= 120)
            {
                isChanged = true;

                nIndex = 7;         //ComboBox 0
                string value = null;
                for (; nIndex < a_data.Count; nIndex++)
                {
                    value = a_data[nIndex].Value;
                    // The extra step inside the body together with the loop's own step moves two
                    // slots each time, so each pair is handled once.
                    nIndex = nIndex + 1;
                    a_data[nIndex].Value = value;
                }
            }

            // Going to 120 or above: copies run downward from the last item. With 11 items, 10
            // goes to 9 and 8 goes to 7, then the index reaches 6 and the loop stops.
            if (newVersionIndex >= 120 && oldVersionIndex < 120)
            {
                isChanged = true;

                nIndex = a_data.Count - 1;
                string value;
                for (; nIndex > 6; nIndex--)
                {
                    value = a_data[nIndex].Value;
                    nIndex = nIndex - 1;
                    a_data[nIndex].Value = value;
                }
            }

            if (isChanged)
            {
                // Looks at the pairs (3, 4) and (5, 6); the message is shown if any pair has key 3
                // with a value above 0, for example key 3 with value 2.
                nIndex = 3;
                bool haveValue3 = false;
                while (nIndex < 7)
                {
                    int key = a_data[nIndex].intValue;
                    nIndex = nIndex + 1;
                    int value = a_data[nIndex].intValue;
                    nIndex = nIndex + 1;

                    if (key == 3 && value > 0)  //Key 0 ist der Defaultwert!
                    {
                        haveValue3 = true;
                    }
                }

                if (haveValue3)
                {
                    // The message only informs the user; the conversion has already been applied
                    // and the method still returns true.
                    IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)a_info.getAdditionalValue("MessageBoxProvider");

                    messageBoxProvider.Show(CStaticLanguage.rm.getString("KonvertierungsMessageBox1"), a_info.applicationTitle,
                                     ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Question);
                }
            }

            return true;
        }

        /// <summary>
        /// Mathematical expression of a generalized switchover network:
        /// Sets the parameters as a function of the parameter value
        /// </summary>
        /// <param name="a_Data">Information about treeitems</param>
        /// <param name="a_info">Application specific information</param>
        /// <param name="a_delayedOperations">A list of actions that should be called after the write process again</param>
        /// <returns>True on success, otherwise false</returns>
        public static CSimpleActionResult setzeParameterInAbhaengigkeitVonParameterwert(IList<ITreeItem> a_Data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Layout: item 0 holds the number of groups as a double; each group has two compare
            // values, and only when they match does it also carry a pair count and that many
            // (target, source) pairs. For example [1, 4, 4, 2, A, A', B, B'] copies A' into A and
            // B' into B.
            int dataIndex = 1;
            double dataValueCompareParameter1;
            double dataValueCompareParameter2;
            double doubleCountPairs;
            int pair = 0;
            ITreeItem parameter;

            //Loop through existing comparison parameters, a_Data[0] holds their number
            for (int compareParameterCount = 0; compareParameterCount < a_Data[0].doubleValue; compareParameterCount++)
            {
                //Value comparison parameter 1
                dataValueCompareParameter1 = a_Data[dataIndex].doubleValue;
                dataIndex++;

                //Value comparison parameter 2
                dataValueCompareParameter2 = a_Data[dataIndex].doubleValue;
                // If the two values differ, nothing after the second value is consumed, so the
                // next group's first compare value is the item right after it; the layout the
                // caller builds must follow the same rule.
                dataIndex++;

                //Value of the comparison parameter determines, which parameters are set
                if (dataValueCompareParameter1 == dataValueCompareParameter2)
                {
                    //Number of pairs of parameters to set
                    doubleCountPairs = a_Data[dataIndex].doubleValue;
                    dataIndex++;

                    //Set parameters
                    for (pair = 0; pair < doubleCountPairs; pair++)
                    {
                        // In each pair the first item is the target and the second the source, and
                        // only the double value is copied.
                        parameter = a_Data[dataIndex];
                        dataIndex++;
                        parameter.doubleValue = a_Data[dataIndex].doubleValue;
                        dataIndex++;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Mathematical expression of a generalized switchover network:
        /// Sets the parameters as a function of all parameter values
        /// </summary>
        /// <param name="a_Data">Information about treeitems</param>
        /// <param name="a_info">Application specific information</param>
        /// <param name="a_delayedOperations">A list of actions that should be called after the write process again</param>
        /// <returns>True on success, otherwise false</returns>
        public static CSimpleActionResult setzeParameterInAbhaengigkeitVonAllenParameterwerten(IList<ITreeItem> a_Data, IApplicationInfo a_info, IList<IDelayedOperation> a_delayedOperations)
        {
            // Unlike the method above, all compare pairs come first and one shared list of
            // (target, source) pairs follows. The list is applied only when every compare pair
            // matches. For example [2, 1, 1, 3, 3, 1, A, A'] copies A' into A, but [2, 1, 1, 3, 4,
            // 1, A, A'] changes nothing.
            int dataIndex = 1;
            double dataValueCompareParameter1;
            double dataValueCompareParameter2;
            double doubleCountPairs;
            int pair = 0, iVeryfied = 0;
            ITreeItem parameter;

            //Loop through existing comparison parameters, a_Data[0] holds their number
            for (int compareParameterCount = 0; compareParameterCount < a_Data[0].doubleValue; compareParameterCount++)
            {
                //Value comparison parameter 1
                dataValueCompareParameter1 = a_Data[dataIndex].doubleValue;
                dataIndex++;

                //Value comparison parameter 2
                dataValueCompareParameter2 = a_Data[dataIndex].doubleValue;
                dataIndex++;

                //Value of the comparison parameter determines, which parameters are set
                if (dataValueCompareParameter1 == dataValueCompareParameter2)
                {
                    // Counts matching pairs; the index moves on past both values whether they
                    // match or not, so the pair list always starts right after the last compare
                    // pair.
                    iVeryfied++;
                }
            }

            // The integer count is compared with the stored double; a count of 0 gives zero
            // compare pairs and zero matches, so the pair list at index 1 is then applied without
            // any condition.
            if (iVeryfied != a_Data[0].doubleValue)
            {
                //don't change the 'selected' combobox-value
                return true;
            }

            //Number of pairs of parameters to set
            doubleCountPairs = a_Data[dataIndex].doubleValue;
            // The pair count is read as a double, so a fractional count such as 1.5 runs the loop
            // twice.
            dataIndex++;

            //Set parameters
            for (pair = 0; pair < doubleCountPairs; pair++)
            {
                // Each target gets the double value of the item right after it.
                parameter = a_Data[dataIndex];
                dataIndex++;
                parameter.doubleValue = a_Data[dataIndex].doubleValue;
                dataIndex++;
            }

            return true;
        }
    }
}
