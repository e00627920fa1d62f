using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemoryModuleKTAddOn
{
    /// <summary>
    /// Writes the configuration to the KT memory module: the complete device is written with
    /// FillWithZero set. The module holds no header, so none is read or written around the write.
    /// </summary>
    internal class CWriteMemoPenCommand : CMemoPenBaseCommand
    {
        #region private enums
        private enum TWriteOperationStep
        {
            connect,
            write,
            disconnect
        }
        #endregion

        #region member variables
        private TWriteOperationStep m_writeOperationStep;
        #endregion

        #region constructors
        public CWriteMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm)
                            :
                            base(a_database, a_rm)
        {
        }
        #endregion

        #region public methods
        internal void write()
        {
            // Each write starts again at connect, whatever an earlier run left.
            m_writeOperationStep = TWriteOperationStep.connect;

            switchToMemopenCommunication();

            // A cancelled dialog has connected nothing, so only the communication is restored.
            if (!showWriteHeaderDlg(m_rm.getString("strWritePenDlgTitle"), false))
            {
                restoreOriginalCommunication();
                return;
            }

            m_applicationRemoteControl.beginConnectToDevice(m_connectionGUID,
                                                             actionCompletedCallback,
                                                             a_tag: null);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Drives the write sequence; any failure goes straight to finalDisconnect, so FillWithZero
        /// is switched off and the communication restored.
        /// </summary>
        protected override void processStateMachine(bool a_bActionSuccessfull)
        {
            if (!a_bActionSuccessfull)
            {
                Trace.WriteLine("CWriteMemoPenCommand::ProcessStateMachine last action  (" + m_writeOperationStep + ") FAILED");
                // After a failed disconnect the device counts as disconnected, so finalDisconnect
                // cleans up at once instead of disconnecting again.
                if (m_writeOperationStep == TWriteOperationStep.disconnect)
                {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }

            switch (m_writeOperationStep)
            {
                case TWriteOperationStep.connect:
                    // Set before the checks below so that their failures still disconnect.
                    m_bConnected = true;

                    if (!m_easyCommAdapter.isDeviceConnectedWithMessageQueue())
                    {
                        m_messageBoxProvider.Show(m_easyCommAdapter.getParameterErrorEnumText(RWParameterErrorEnum.ERROR_NOT_CONNECTED),
                                                  m_rm.getString("strError"),
                                                  ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error);
                        finalDisconnect();
                        return;
                    }

                    // The Empty header is written before the data and replaced by Device only
                    // after a complete write, so an interrupted write leaves the Empty header.
                    if (!checkLargeMempenForParameters() || !writeHeader(THeaderType.Empty))
                    {
                        finalDisconnect();
                        return;
                    }

                    // Stays on for the complete write only; the write step and cleanup switch it off.
                    setFillWithZero(true);

                    m_writeOperationStep = TWriteOperationStep.write;
                    m_applicationRemoteControl.beginWriteCompleteDevice(actionCompletedCallback, null);
                    break;
                case TWriteOperationStep.write:
                    setFillWithZero(false);
                    writeHeader(THeaderType.Device);
                    finalDisconnect();
                    break;
                case TWriteOperationStep.disconnect:
                    m_bConnected = false;
                    // Ends every path that connected; paths that never connected get cleanup from
                    // finalDisconnect directly.
                    cleanup();
                    break;
                default:
                    throw new Exception("Unknown TWriteOperationStep!");
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// The value is sent as the string "true" or "false".
        /// </summary>
        private void setFillWithZero(bool a_bOn)
        {
            SortedList<string, string> slModifiedCommParams = new SortedList<string, string>();
            slModifiedCommParams.Add("FillWithZero", a_bOn ? "true" : "false");
            m_applicationRemoteControl.setCommunicationParams(slModifiedCommParams);
        }

        /// <summary>
        /// If nothing is connected, cleanup runs at once, so no callback is awaited.
        /// </summary>
        private void finalDisconnect()
        {
            m_writeOperationStep = TWriteOperationStep.disconnect;
            if (m_bConnected)
            {
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectionGUID,
                                                                      actionCompletedCallback,
                                                                      a_tag: null);
            }
            else
            {
                cleanup();
            }
        }

        private void cleanup()
        {
            // Switched off on every end path, even if it was never switched on.
            setFillWithZero(false);
            restoreOriginalCommunication();
        }
        #endregion
    }
}
