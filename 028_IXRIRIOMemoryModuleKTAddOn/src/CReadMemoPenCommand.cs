/*
 * Reads a memory pen through a chain of asynchronous steps: connect, check and read the tool ID,
 * disconnect, reconnect, read the whole device, then disconnect. read() prepares the state and
 * starts the first connect. Each begin call is given actionCompletedCallback, and
 * processStateMachine handles the outcome of the step held in m_readOperationStep, then starts the
 * next action. A failed action or a failed check goes to finalDisconnect. It disconnects only if a
 * connection is open and then reaches cleanup, which undoes what read() set up.
 */
using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using System.Windows;
using System.Diagnostics;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.MemoryModuleKTAddOn
{
    internal class CReadMemoPenCommand : CMemoPenBaseCommand
    {
        #region private enums
        /// <summary>
        /// Failures and early exits skip ahead to disconnect2, so it closes both the normal path
        /// and every aborted one.
        /// </summary>
        private enum TReadOperationStep     // sequence in which these steps are carried out ..
        {
            connect1,
            disconnect1,
            connect2,
            read,
            disconnect2
        }
        #endregion

        #region member variables
        /// <summary>
        /// Set before each begin call so that the next completion is matched to the action just
        /// started.
        /// </summary>
        private TReadOperationStep m_readOperationStep;
        #endregion

        #region constructors
        public CReadMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm)
                            :
                            base(a_database, a_rm)
        {
        }
        #endregion

        #region public methods
        internal void read()
        {
            m_readOperationStep = TReadOperationStep.connect1;

            // Cleared so that nodes marked on an earlier read do not carry over into this one.
            m_unreadableMarkedTreeNodes.Clear();

            switchToMemopenCommunication();

            // Stays suspended until cleanup resumes it, so every path out of the state machine has
            // to reach cleanup.
            m_applicationRemoteControl.suspendEventSystem();
            // Removed again in cleanup, so repeated reads that finish normally do not pile up
            // handlers.
            m_applicationRemoteControl.versionChangedEvent += m_applicationRemoteControl_versionChangedEvent;


            m_applicationRemoteControl.beginConnectToDevice(m_connectionGUID,
                                                             actionCompletedCallback,
                                                             false,
                                                             a_tag: null);
        }
        #endregion

        #region event handlers

        private void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            adjustReadability();
        }
        #endregion

        #region protected methods
        protected override void processStateMachine(bool a_bActionSuccessfull)
        {
            if (!a_bActionSuccessfull)
            {
                Trace.WriteLine("CReadMemoryPenCommand::ProcessStateMachine last action  (" + m_readOperationStep + ") FAILED");
                // A failed closing disconnect counts as disconnected, so finalDisconnect calls
                // cleanup instead of starting the same disconnect again.
                if (m_readOperationStep == TReadOperationStep.disconnect2)
                {
                    m_bConnected = false;
                }
                finalDisconnect();
                return;
            }

            switch (m_readOperationStep)
            {
                case TReadOperationStep.connect1:
                    m_bConnected = true;

                    // These checks run in order and the first failure stops the read. Because
                    // m_bConnected is already true, finalDisconnect disconnects before cleanup.
                    if (!checkLargeMempenForParameters())
                    {
                        finalDisconnect();
                        return;
                    }

                    if (!checkTypeOfMempen())
                    {
                        finalDisconnect();
                        return;
                    }

                    if (!readToolID())
                    {
                        finalDisconnect();
                        return;
                    }

                    m_readOperationStep = TReadOperationStep.disconnect1;
                    m_applicationRemoteControl.beginDisconnectFromDevice(m_connectionGUID,
                                                                          actionCompletedCallback,
                                                                          a_tag: null);

                    break;
                case TReadOperationStep.disconnect1:
                    Trace.WriteLine("second phase of reading disconnect1");
                    m_bConnected = false;

                    adjustReadability();            // have to be adjusted after version change

                    m_readOperationStep = TReadOperationStep.connect2;
                    m_applicationRemoteControl.beginConnectToDevice(m_connectionGUID,
                                                                     actionCompletedCallback,
                                                                     true,
                                                                     a_tag: null);
                    break;
                case TReadOperationStep.connect2:
                    Trace.WriteLine("third phase of reading connect2");
                    m_bConnected = true;
                    m_readOperationStep = TReadOperationStep.read;
                    // The step is already read here, so if the begin call throws, finalDisconnect
                    // has to reset it to disconnect2 before cleanup runs.
                    try
                    {
                        m_applicationRemoteControl.beginReadCompleteDevice(actionCompletedCallback, null);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.StackTrace);
                        finalDisconnect();
                    }
                    break;
                case TReadOperationStep.read:
                    Trace.WriteLine("fourth phase of reading read");
                    // A successful full read needs no further work here and goes straight to the
                    // closing disconnect.
                    finalDisconnect();
                    break;
                case TReadOperationStep.disconnect2:
                    Trace.WriteLine("fifth phase of reading disconnect2");
                    m_bConnected = false;
                    // Only reached after the closing disconnect succeeds, so it ends the normal
                    // path.
                    cleanup();
                    break;
                default:
                    // Reached only if m_readOperationStep holds a value outside the five cases
                    // handled above.
                    throw new Exception("Unknown TReadOperationStep!");
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Used as the single exit from any step. If m_bConnected is true, the disconnect's
        /// completion comes back as disconnect2, which calls cleanup; otherwise cleanup runs at
        /// once.
        /// </summary>
        private void finalDisconnect()
        {
            m_readOperationStep = TReadOperationStep.disconnect2;
            if (m_bConnected == true)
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

        /// <summary>
        /// Undoes the setup from read() by restoring communication and readability, resuming the
        /// event system and removing the version handler.
        /// </summary>
        private void cleanup()
        {
            restoreOriginalCommunication();
            restoreReadability();
            m_applicationRemoteControl.resumeEventSystem();
            m_applicationRemoteControl.versionChangedEvent -= m_applicationRemoteControl_versionChangedEvent;
        }
        #endregion
    }
}
