/*
 * Reads the logging data of a memo pen through an asynchronous connect and disconnect sequence
 * driven by processStateMachine. readLogging switches to memo pen communication, sets one modified
 * communication parameter, loads the logging description database and starts the connection. When
 * the connection completes, the connect step checks the pen, reads a TLoggingHeader and passes it
 * with the database to a modal CLoggingDlg. Success and failure alike go through finalDisconnect,
 * which either disconnects and cleans up afterwards or cleans up at once, restoring the original
 * communication. The step field is the only state that tells processStateMachine which completion
 * it is handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.MemopenAddOn {
    internal class CReadLoggingMemoPenCommand : CMemoPenBaseCommand {

        /// <summary>
        /// There are two steps: the completion of the initial connection and the completion of the
        /// closing disconnect.
        /// </summary>
        private enum TReadLoggingOperationStep {
            connect,
            disconnect
        };

        TReadLoggingOperationStep m_readLoggingOperationStep = TReadLoggingOperationStep.connect;

        CMempenLoggingDatabase m_loggingDatabase = new CMempenLoggingDatabase();
        public CReadLoggingMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm) : base(a_database, a_rm) {
        }

        internal void readLogging() {
            // The step is reset so that a command object used for a second read starts again at
            // the connect step.
            m_readLoggingOperationStep = TReadLoggingOperationStep.connect;
            m_unreadableMarkedTreeNodes.Clear();

            switchToMemopenCommunication();

            SortedList<string, string> slModifiedCommParams = new SortedList<string, string>();
            slModifiedCommParams.Add( "CRC_LARGE_HEADER", "l14=0:13" );
            m_applicationRemoteControl.setCommunicationParams( slModifiedCommParams );

            // Load logging database with descriptions.
            m_loggingDatabase.loadXML( Path.Combine( m_strModuleDirectory,  m_applicationRemoteControl.getCommunicationParamameter("LoggingDatabase") ) );

            // The call returns at once. The checks and the dialog run later, in the connect case
            // of processStateMachine, after the connection has completed.
            m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback );
        }

        protected override void processStateMachine(bool a_bActionSuccessfull) {
            // A failed step always ends the operation. If the disconnect itself failed,
            // m_bConnected is cleared so that finalDisconnect goes straight to cleanup instead of
            // starting another disconnect.
            if( !a_bActionSuccessfull ) {
                if( m_readLoggingOperationStep == TReadLoggingOperationStep.disconnect ) {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }

            switch( m_readLoggingOperationStep ) {
                case TReadLoggingOperationStep.connect:
                    m_bConnected = true;

                    // The three checks run in order, and the first failure stops the operation.
                    // The header is read only from a pen that has passed both device checks.
                    if( !checkForLoggingPen() ) {
                        finalDisconnect();
                        return;
                    }

                    if ( !checkTypeOfMempenForLogging() ) {
                        finalDisconnect();
                        return;
                    }

                    TLoggingHeader loggingHeader;
                    if ( !readLoggingHeader( out loggingHeader ) ) {
                        finalDisconnect();
                        return;
                    }

                    // Error display is switched off while the dialog is open and switched back on
                    // before disconnecting, however the dialog is closed.
                    m_bShowErrors = false;
                    CLoggingDlg dlg = new CLoggingDlg( m_rm, loggingHeader, m_loggingDatabase, m_easyCommAdapter, m_applicationRemoteControl, m_messageBoxProvider, m_database ); dlg.Owner = Application.Current.MainWindow;
                    if( dlg.ShowDialog()==false ) {
                        m_bShowErrors = true;
                        finalDisconnect();
                        return;
                    }
                    m_bShowErrors = true;
                    finalDisconnect();
                    break;
                case TReadLoggingOperationStep.disconnect:
                    m_bConnected = false;
                    cleanup();
                    break;
                default:
                    throw new Exception( "Unknown TReadLoggingOperationStep!" );
            }

        }

        /// <summary>
        /// Fills the header from three synchronous reads. A null reply returns false and leaves the
        /// header partly filled, while a reply that is not a number throws from Parse. The version
        /// is parsed as a ushort, so only 0 to 65535 is accepted; for example, "70000" throws an
        /// OverflowException.
        /// </summary>
        private bool readLoggingHeader( out TLoggingHeader a_loggingHeader ) {
            a_loggingHeader = new TLoggingHeader();
            string strValue =  m_easyCommAdapter.readSyncWithMessageQueue("l2;3");
            if( strValue==null ) {
                return false;
            }
            a_loggingHeader.nSerialNumber = int.Parse( strValue );

            strValue =  m_easyCommAdapter.readSyncWithMessageQueue("l6;10");
            if( strValue==null ) {
                return false;
            }
            a_loggingHeader.nVersion = ushort.Parse( strValue );

            strValue =  m_easyCommAdapter.readSyncWithMessageQueue("l8;11");
            if( strValue==null ) {
                return false;
            }

            a_loggingHeader.nBeginTime = uint.Parse( strValue );

            return true;
        }

        /// <summary>
        /// Compares the raw device string read from the pen with the configured DeviceType
        /// parameter, and the translations are used only for the message. If the pen's value has no
        /// translation, the unknown-device text is shown with only the expected device filled in;
        /// otherwise both placeholders are replaced. A null read returns false without a message.
        /// </summary>
        private bool checkTypeOfMempenForLogging() {
            string strDeviceType = m_applicationRemoteControl.getCommunicationParamameter("DeviceType");
            string strTranslatedDeviceType = translateDeviceType( strDeviceType );
            string strDevice = m_easyCommAdapter.readSyncWithMessageQueue("l0;10");
            if( strDevice==null ) {
                return false;
            }

            if( strDevice!=strDeviceType ) {
                string strTranslatedDevice = translateDeviceType( strDevice );
                if( string.IsNullOrEmpty( strTranslatedDevice ) ) {
                    m_messageBoxProvider.Show(
                        m_rm.getString( "strWrongDevice" ), 
                        m_rm.getString("strUnknownDeviceDesc").Replace("$EXPECTED_DEVICE$", strTranslatedDeviceType),
                        m_rm.getString( "strError" ),
                        ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Error );
                } else {
                    m_messageBoxProvider.Show(
                        m_rm.getString( "strWrongDevice" ), 
                        m_rm.getString("strWrongDeviceDesc").Replace("$EXPECTED_DEVICE$", strTranslatedDeviceType).Replace("$READED_DEVICE$", strTranslatedDevice),
                        m_rm.getString( "strError" ),
                        ProviderMessageBoxButtons.OK,
                        ProviderMessageBoxIcon.Error );
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// bool.Parse accepts "True" or "False" in any letter case and throws on any other text. A
        /// null reply returns false without a message, and a false reply shows the
        /// not-a-logging-pen error.
        /// </summary>
        private bool checkForLoggingPen() {
            string strIsLargeMempen =  m_easyCommAdapter.readSyncWithMessageQueue("isLargeMempen");
            if( strIsLargeMempen==null ) {
                return false;
            }
            bool bIsLargeMempen = bool.Parse( strIsLargeMempen );
            if( !bIsLargeMempen ) {
                m_messageBoxProvider.Show(
                    m_rm.getString( "strNotLoggingPenError" ), 
                    m_rm.getString("strNotLoggingPenErrorDesc"),
                    m_rm.getString( "strError" ),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error );
            }
            return bIsLargeMempen;
        }

        /// <summary>
        /// The step is set first so that the completion of the disconnect is handled by the
        /// disconnect case, which ends in cleanup. With no open connection, cleanup runs directly.
        /// </summary>
        private void finalDisconnect() {
            m_readLoggingOperationStep = TReadLoggingOperationStep.disconnect;
            if( m_bConnected ) {
                m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, true );
            } else {
                cleanup();
            }
        }

        private void cleanup() {
            restoreOriginalCommunication();
        }
    }

    /// <summary>
    /// Holds the values read by readLoggingHeader, which are passed unchanged to CLoggingDlg.
    /// </summary>
    public struct TLoggingHeader {
        public int nSerialNumber;
        public int nVersion;
        public uint nBeginTime;
    }
}
