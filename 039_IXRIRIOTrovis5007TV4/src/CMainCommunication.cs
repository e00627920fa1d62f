using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Threading;


namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// Class for the global device communication before and after writing
    /// </summary>
    public class CMainCommunication
    {
        #region Functions
        /// <summary>
        /// The event and the result flag are static, so all calls share one wait handle and one
        /// result; writes must not overlap.
        /// </summary>
        private static AutoResetEvent m_commEvent = new AutoResetEvent(false);
        private static bool m_bCommResult = false;

        /// <summary>
        /// write all needed calibration avales in the device at the beginning of the calibration procedure
        /// </summary>
        /// <param name="a_data">Object list  contains the change of input data</param>
        /// <param name="a_info">project information's</param>
        /// <param name="a_delayedOperations">list of delayed operations</param>
        public static CSimpleActionResult globalPreWrite(IList<global::IXRIRIO.CoreObjects.ITreeItem> a_data,
                                                      global::IXRIRIO.CoreObjects.IApplicationInfo a_info,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            IEasyCommunicationAdapter easyCommunicationAdapter = null;
            // Activate initialization in case of SDC-SSP5x - device use or a TAR device (old devices without protocol)
            if ( a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI" )
            {
                return true;
            }
            try
            {
                // The last two items hold the device and the command; an offset of 0 or less means
                // too few items, and nothing is written.
                Int32 offset = a_data.Count - 2;            // data from factor saturation calibration followed by data of permissible height calibration

                // initialize communication
                easyCommunicationAdapter = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");
                m_bCommResult = false;
                // The error handler is attached before the write so that a failure also releases
                // the wait below.
                easyCommunicationAdapter.errorResultEvent += new ErrorEventHandler(communication_errorResultEvent);

                // communicate only in case of valid offset value
                if (offset > 0)
                {
                    string device = a_data[offset].Value;
                    string command = a_data[offset + 1].Value;

                    m_bCommResult = false;
                    easyCommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(communication_writeAsyncResultEvent);

                    // write the whole Char
                    easyCommunicationAdapter.writeAsync(device, command);

                    // wait for retrun value of event
                    m_commEvent.WaitOne();
                    easyCommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(communication_writeAsyncResultEvent);
                    // The flag is true only if the write-result handler fired last, and false if
                    // the error handler fired.
                    return m_bCommResult;
                }
                return true;
            }
            finally
            {
                if (easyCommunicationAdapter != null)
                {
                    // The error handler is removed and the adapter disposed in every path,
                    // including the early return for a short item list.
                    easyCommunicationAdapter.errorResultEvent -= new ErrorEventHandler(communication_errorResultEvent);
                    easyCommunicationAdapter.Dispose();
                }
            }
        }


        /// <summary>
        /// function is executed after all table single calibration actions is executed
        /// </summary>
        /// <param name="a_data">data of the modified parameter inputs. Always all current values</param>
        /// <param name="a_info">project information's</param>
        /// <param name="a_delayedOperations">list of delayed operations</param>
        /// <returns>Activation succeeded/or not</returns>
        public static CSimpleActionResult globalPostWrite(IList<global::IXRIRIO.CoreObjects.ITreeItem> a_data,
                                                      global::IXRIRIO.CoreObjects.IApplicationInfo a_info,
                                                      IList<IDelayedOperation> a_delayedOperations)
        {
            IEasyCommunicationAdapter easyCommunicationAdapter = null;

            // Activate initialization in case of SDC-SSP5x - device use or a TAR device (old devices without protocol)
            if (a_info.getDatabase().currentMainTable.currentSdcProtocolTable.library != "SdcSSP5GUI")
            {
                return true;
            }

            try
            {
                Int32 offset = a_data.Count - 2;            // data from factor saturation calibration followed by data of permissible height calibration
                // communicate only in case of valid offset value
                if (offset > 0)
                {
                    string device = a_data[offset].Value;
                    string command = a_data[offset + 1].Value;

                    // initialize communication
                    easyCommunicationAdapter = (IEasyCommunicationAdapter)a_info.getAdditionalValue("EasyCommunicationAdapter");

                    m_bCommResult = false;
                    easyCommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(communication_writeAsyncResultEvent);
                    easyCommunicationAdapter.errorResultEvent += new ErrorEventHandler(communication_errorResultEvent);

                    // write the whole Char
                    easyCommunicationAdapter.writeAsync(device, command);

                    // wait for retrun value of event
                    m_commEvent.WaitOne();
                    easyCommunicationAdapter.errorResultEvent -= new ErrorEventHandler(communication_errorResultEvent);
                    easyCommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(communication_writeAsyncResultEvent);
                    return m_bCommResult;
                }
            }
            finally
            {
                if (easyCommunicationAdapter != null)
                {
                    easyCommunicationAdapter.Dispose();
                }
            }
            // With too few items nothing is written, and post-write returns success.
            return true;
        }

        /// <summary>
        /// Function to handle the result of a communication error
        /// </summary>
        /// <param name="a_Sender">Caller</param>
        /// <param name="a_EventArgs">arguments of the result</param>
        private static void communication_errorResultEvent(object a_Sender,
                                                        IErrorEventArg a_EventArgs)
        {
            // Signalling is what releases the blocked write call; without Set the caller would
            // wait forever.
            m_bCommResult = false;
            m_commEvent.Set();
        }


        /// <summary>
        /// Function to handle the result of a write communication
        /// </summary>
        /// <param name="a_Sender">Caller, write adapter</param>
        /// <param name="a_EventArgs">The result of the write operation</param>
        private static void communication_writeAsyncResultEvent(object a_Sender,
                                                                IWriteItemEventArg a_EventArgs)
        {
            m_bCommResult = true;
            m_commEvent.Set();
        }

        #endregion
    }
}
