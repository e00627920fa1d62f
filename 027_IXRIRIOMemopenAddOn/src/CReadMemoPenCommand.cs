/*
 * Reads a complete memo pen over two connections. read suspends the application's event system,
 * subscribes to versionChangedEvent and starts the first connection. processStateMachine then
 * checks the pen and reads its tool ID, disconnects, calls adjustReadability, reconnects and reads
 * the whole device. Each failure and the final step pass through finalDisconnect to cleanup, which
 * restores communication and readability, resumes the event system and removes the subscription.
 */
using System;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.MemopenAddOn {
    internal class CReadMemoPenCommand : CMemoPenBaseCommand {

        /// <summary>
        /// The steps follow the order in which the completions arrive. disconnect2 is always the
        /// last step and is entered only through finalDisconnect.
        /// </summary>
        private enum TReadOperationStep {
            connect1,
            disconnect1,
            connect2,
            read,
            disconnect2
        };

        private TReadOperationStep m_readOperationStep = TReadOperationStep.connect1;

        public CReadMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm)
            : base(a_database, a_rm) {
        }

        internal void read() {
            m_readOperationStep = TReadOperationStep.connect1;
            m_unreadableMarkedTreeNodes.Clear();

            switchToMemopenCommunication();

            m_applicationRemoteControl.suspendEventSystem();
            m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;

            m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback );
        }

        /// <summary>
        /// Readability is adjusted again whenever the version changes during the operation, in
        /// addition to the adjustment made between the two connections.
        /// </summary>
        void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e) {
            adjustReadability();
        }

        protected override void processStateMachine(bool a_bActionSuccessfull) {
            if( !a_bActionSuccessfull ) {
                // Only a failed final disconnect clears m_bConnected. A failure in any other step
                // leaves the flag as it is, so finalDisconnect still closes an open connection.
                if( m_readOperationStep == TReadOperationStep.disconnect2 ) {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }

            switch( m_readOperationStep ) {
                case TReadOperationStep.connect1:
                    m_bConnected = true;

                    if( !checkLargeMempenForParameters() ) {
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

                    // The whole device is read only on the second connection, after
                    // adjustReadability has run while the pen was disconnected.
                    m_readOperationStep = TReadOperationStep.disconnect1;
                    m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
                    break;
                case TReadOperationStep.disconnect1:
                    m_bConnected = false;

                    // Adjust readability after disconnect of pen because CFT in pen must also be adjusted
                    adjustReadability();

                    m_readOperationStep = TReadOperationStep.connect2;
                    m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, true );
                    break;
                case TReadOperationStep.connect2:
                    m_bConnected = true;
                    m_readOperationStep = TReadOperationStep.read;
                    m_applicationRemoteControl.beginReadCompleteDevice( actionCompletedCallback );
                    break;
                // The read has completed successfully. m_bConnected is still true from connect2,
                // so finalDisconnect starts the closing disconnect.
                case TReadOperationStep.read:
                    finalDisconnect();
                    break;
                case TReadOperationStep.disconnect2:
                    m_bConnected = false;
                    cleanup();
                    break;
                default:
                    throw new Exception("Unknown TReadOperationStep!");
            }

        }

        private void finalDisconnect() {
            m_readOperationStep = TReadOperationStep.disconnect2;
            if( m_bConnected ) {
                m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
            } else {
                cleanup();
            }
        }

        /// <summary>
        /// Undoes what read set up: the event system suspended there is resumed, and the handler
        /// added there is removed.
        /// </summary>
        private void cleanup() {
            restoreOriginalCommunication();
            restoreReadability();
            m_applicationRemoteControl.resumeEventSystem();
            m_applicationRemoteControl.versionChangedEvent -= m_applicationRemoteControl_versionChangedEvent;
        }
    }
}
