/*
 * Writes the complete device data to a memo pen. write shows the header dialog before any
 * connection is made and returns at once if the dialog is cancelled. Otherwise, after connecting,
 * processStateMachine checks the connection and pen parameters, asks before overwriting a
 * non-empty pen, writes an Empty header, writes the whole device with FillWithZero on and finally
 * writes the Device header. finalDisconnect and cleanup end every path and switch FillWithZero off
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.MemopenAddOn {


    internal class CWriteMemoPenCommand : CMemoPenBaseCommand {

        private enum TWriteOperationStep {
            connect,
            write,
            disconnect
        };

        TWriteOperationStep m_writeOperationStep = TWriteOperationStep.connect;

        public CWriteMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm )
            : base(a_database, a_rm) {
        }

        internal void write() {
            m_writeOperationStep = TWriteOperationStep.connect;

            switchToMemopenCommunication();

            // Cancelling here needs only the communication restored, because no connection has
            // been opened and FillWithZero has not been changed yet.
            if( !showWriteHeaderDlg( m_rm.getString("strWritePenDlgTitle"), false ) ) {
                restoreOriginalCommunication();
                return;
            }

            m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback );
        }


        protected override void processStateMachine(bool a_bActionSuccessfull) {
            if( !a_bActionSuccessfull ) {
                if( m_writeOperationStep == TWriteOperationStep.disconnect ) {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }

            switch( m_writeOperationStep ) {
                case TWriteOperationStep.connect:
                    m_bConnected = true;

                    // Even after a successful connect step, a device that is not reported as
                    // connected stops the operation with the adapter's own error text.
                    if ( !m_easyCommAdapter.isDeviceConnectedWithMessageQueue() ) {
                        string strMessage = m_easyCommAdapter.getParameterErrorEnumText( RWParameterErrorEnum.ERROR_NOT_CONNECTED );
                        m_messageBoxProvider.Show(
                            strMessage,
                            m_rm.getString("strError"),
                            ProviderMessageBoxButtons.OK,
                            ProviderMessageBoxIcon.Error );
                        finalDisconnect();
                        return;
                    }

                    if( !checkLargeMempenForParameters() ) {
                        finalDisconnect();
                        return;
                    }
                    string strIsBinarySerialNumber = m_easyCommAdapter.readSyncWithMessageQueue("s0;2");
                    // A reply of "0", an empty reply or null skips the warning. Any other value
                    // asks first; only Button1 (overwrite) continues, and Cancel is the default
                    // button.
                    if ( strIsBinarySerialNumber != "0" && !string.IsNullOrEmpty( strIsBinarySerialNumber ) ) {
                        if ( m_messageBoxProvider.Show(
                            m_rm.getString( "strNonEmptyPenWarning" ),
                            m_rm.getString( "strNonEmptyPenWarningDesc" ),
                            m_rm.getString("strWarning"),
                            new string[] { m_rm.getString( "strOverwriteButton" ), m_rm.getString("strCancelButton") },
                            ProviderMessageBoxIcon.Warning,
                            ProviderMessageBoxDefaultButton.Button2 ) != ProviderMessageBoxResultEx.Button1 ) {
                            finalDisconnect();
                            return;
                        }
                    }

                    // The Empty header is written before the bulk write and the Device header only
                    // after that write succeeds, so a failed or aborted write leaves the pen with
                    // the Empty header.
                    if( !writeHeader( THeaderType.Empty ) ) {
                        finalDisconnect();
                        return;
                    }

                    activateFillWithZero();

                    m_writeOperationStep = TWriteOperationStep.write;
                    m_applicationRemoteControl.beginWriteCompleteDevice( actionCompletedCallback, true );
                    break;
                case TWriteOperationStep.write:

                    // FillWithZero is switched off as soon as the bulk write has completed, before
                    // the Device header is written.
                    deactivateFillWithZero();

                    // m_nAdditionalDeviceData must be saved, we need them for the progress bar
                    m_nAdditionalDeviceData = byte.Parse( m_applicationRemoteControl.getCommunicationParamameter( "AdditionalDeviceData" ) );

                    if( !writeHeader( THeaderType.Device ) ) {
                        finalDisconnect();
                        return;
                    }

                    finalDisconnect();
                    break;
                case TWriteOperationStep.disconnect:
                    m_bConnected = false;
                    cleanup();
                    break;
                default:
                    throw new Exception("Unknown TWriteOperationStep!");
            }

        }

        private void activateFillWithZero() {
            SortedList<string, string> slModifiedCommParams = new SortedList<string,string>();
            slModifiedCommParams.Add( "FillWithZero", "true" );
            m_applicationRemoteControl.setCommunicationParams( slModifiedCommParams );
        }

        private void deactivateFillWithZero() {
            SortedList<string, string> slModifiedCommParams = new SortedList<string, string>();
            slModifiedCommParams.Add( "FillWithZero", "false" );
            m_applicationRemoteControl.setCommunicationParams( slModifiedCommParams );
        }

        /// <summary>
        /// The step changes to disconnect only when a disconnect is actually started; with no open
        /// connection, cleanup runs at once.
        /// </summary>
        private void finalDisconnect() {
            if( m_bConnected ) {
                m_writeOperationStep = TWriteOperationStep.disconnect;
                m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
            } else {
                cleanup();
            }
        }

        /// <summary>
        /// FillWithZero is switched off again on every exit, including when it was never switched
        /// on or was already switched off after the write.
        /// </summary>
        private void cleanup() {
            deactivateFillWithZero();
            restoreOriginalCommunication();
        }
    }
}
