/*
 * Reads the status action byte of a memo pen, and for large pens also the logging data, lets the
 * user edit them in the write header dialog and writes them back. It uses two connections. The
 * first checks the pen parameters, type and tool ID and then disconnects so that adjustReadability
 * can run. The second connection reads the values, shows the dialog and writes.
 * versionChangedEvent is subscribed in readWriteStatus and removed in cleanup, which every exit
 * path reaches through finalDisconnect.
 */
using System;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemopenAddOn {
    internal class CReadWriteStatusMemoPenCommand : CMemoPenBaseCommand {

        /// <summary>
        /// disconnect2 is the final step and is entered only through finalDisconnect.
        /// </summary>
        private enum TReadWriteStatusOperationStep {
            connect1,
            disconnect1,
            connect2,
            disconnect2
        };

        TReadWriteStatusOperationStep m_readWriteStatusOperationStep = TReadWriteStatusOperationStep.connect1;

        public CReadWriteStatusMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm)
            : base(a_database, a_rm) {
        }

        /// <summary>
        /// The step is reset so that a reused command starts again at connect1. The operation then
        /// continues asynchronously in processStateMachine.
        /// </summary>
        internal void readWriteStatus() {
            m_readWriteStatusOperationStep = TReadWriteStatusOperationStep.connect1;

            switchToMemopenCommunication();

            m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;

            m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback );
        }

        void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e) {
            adjustReadability();
        }

        protected override void processStateMachine(bool a_bActionSuccessfull) {
            if( !a_bActionSuccessfull ) {
                // A failed final disconnect clears m_bConnected so that finalDisconnect goes
                // straight to cleanup rather than disconnecting again.
                if( m_readWriteStatusOperationStep == TReadWriteStatusOperationStep.disconnect2 ) {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }


            switch( m_readWriteStatusOperationStep ) {
                case TReadWriteStatusOperationStep.connect1:
                    m_bConnected = true;
                    if( !checkLargeMempenForParameters() ) {
                        finalDisconnect();
                        return;
                    }

                    string strDeviceType = m_applicationRemoteControl.getCommunicationParamameter("DeviceType");
                    string strTranslatedDeviceType = translateDeviceType( strDeviceType );

                    // The value of this read is not used. Only a null reply matters, and it ends
                    // the operation.
                    if ( m_easyCommAdapter.readSyncWithMessageQueue("s0;2") == null ) {
                        finalDisconnect();
                        return;
                    }

                    if ( !checkTypeOfMempen() ) {
                        finalDisconnect();
                        return;
                    }

                    if( !readToolID() ) {
                        finalDisconnect();
                        return;
                    }

                    // The values are read and written only on the second connection, after
                    // adjustReadability has run while the pen was disconnected.
                    m_readWriteStatusOperationStep = TReadWriteStatusOperationStep.disconnect1;
                    m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
                    break;
                case TReadWriteStatusOperationStep.disconnect1:
                    m_bConnected = false;

                    // Adjust readability after disconnect of pen because CFT in pen must also be adjusted
                    adjustReadability();

                    m_readWriteStatusOperationStep = TReadWriteStatusOperationStep.connect2;
                    m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, true );
                    break;
                case TReadWriteStatusOperationStep.connect2:
                    m_bConnected = true;

                    string strStatusActionByte = m_easyCommAdapter.readSyncWithMessageQueue("s5;1");
                    if( strStatusActionByte==null ) {
                        finalDisconnect();
                        return;
                    }

                    // byte.Parse accepts only 0 to 255, and any other or non-numeric text throws.
                    m_nStatusActionByte = byte.Parse( strStatusActionByte );

                    // m_nLoggingData starts at 0 on each run, so a pen whose logging data is not
                    // read here leaves 0 instead of a value from an earlier run.
                    m_nLoggingData = 0;
                    bool bIsLargeMempen = false;
                    if( isLoggingSupported ) {
                        // As in checkForLoggingPen, a null reply ends the operation.
                        string strIsLargeMempen = m_easyCommAdapter.readSyncWithMessageQueue("isLargeMempen");
                        if( strIsLargeMempen==null ) {
                            finalDisconnect();
                            return;
                        }
                        bIsLargeMempen = bool.Parse( strIsLargeMempen );
                        if( bIsLargeMempen ) {
                            string strLoggingData = m_easyCommAdapter.readSyncWithMessageQueue("s8;11");
                            if( strLoggingData==null ) {
                                finalDisconnect();
                                return;
                            }
                            m_nLoggingData = uint.Parse( strLoggingData );
                        }
                    }

                    // The dialog is told whether the pen is large, and the values are written back
                    // only when it returns true. The logging value is written whenever logging is
                    // supported, even if it was not read because the pen is not large; in that
                    // case it starts from 0.
                    if( showWriteHeaderDlg( m_rm.getString("strWriteStatusPenDlgTitle"), bIsLargeMempen ) ) {
                        // write status and logging
                        m_easyCommAdapter.writeSyncWithMessageQueue( "s5;1", m_nStatusActionByte.ToString() );
                        if( isLoggingSupported ) {
                            m_easyCommAdapter.writeSyncWithMessageQueue( "s8;11", m_nLoggingData.ToString() );
                        }
                    }

                    finalDisconnect();
                    break;
                case TReadWriteStatusOperationStep.disconnect2:
                    m_bConnected = false;
                    cleanup();
                    break;
                default:
                    throw new Exception("Unknown TReadWriteStatusOperationStep!");
            }

        }

        private void finalDisconnect() {
            m_readWriteStatusOperationStep = TReadWriteStatusOperationStep.disconnect2;
            if( m_bConnected ) {
                m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
            } else {
                cleanup();
            }
        }

        /// <summary>
        /// Readability is restored before the original communication, and the handler added in
        /// readWriteStatus is removed last.
        /// </summary>
        private void cleanup() {
            restoreReadability();
            restoreOriginalCommunication();
            m_applicationRemoteControl.versionChangedEvent -= m_applicationRemoteControl_versionChangedEvent;
        }
    }
}
