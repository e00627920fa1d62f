/*
 * Shared base for memory pen commands: it switches the database's current communication protocol
 * to the KT memory module library, attaches handlers to the communication adapter that this switch
 * makes available, and later disposes that adapter and restores the protocol index that was active
 * before. Derived commands advance a state machine through processStateMachine, which
 * actionCompletedCallback runs through the invoker with a success flag. Helper checks read
 * communication parameter names and settings and ask the pen whether it is large. A pair of
 * methods turns off the read flag on read-only parameters and later turns it back on.
 * switchToMemopenCommunication must run before anything uses m_easyCommAdapter, and
 * restoreOriginalCommunication undoes it.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace IXRIRIO.MemoryModuleKTAddOn
{ 
    /// <summary>
    /// Also used directly, without a subclass, for the connection dialog through showConnectionDlg.
    /// </summary>
    public class CMemoPenBaseCommand
    {
        #region public member variables
        /// <summary>
        /// The protocol library of the KT memory module, which the commands switch to.
        /// </summary>
        internal const string LIBRARY = "SdcMemoryModuleKTGUI";

        protected IApplicationRemoteControl m_applicationRemoteControl = null;

        /// <summary>
        /// Created new for every instance, so each command object carries its own identifier.
        /// </summary>
        protected readonly Guid m_connectionGUID;

        /// <summary>
        /// Set only by switchToMemopenCommunication and set back to null by
        /// restoreOriginalCommunication, so any method that reads through it needs the switch
        /// first.
        /// </summary>
        protected IEasyCommunicationAdapter m_easyCommAdapter = null;
        protected bool m_bConnected;

        /// <summary>
        /// Parameters whose read flag adjustReadability turned off; restoreReadability turns
        /// exactly these back on and empties the list.
        /// </summary>
        protected List<IBaseTreeNode> m_unreadableMarkedTreeNodes = new List<IBaseTreeNode>();

        protected CWPFLanguageResourceManager m_rm = null;

        protected IMessageBoxProvider m_messageBoxProvider = null;

        protected string m_strModuleDirectory = null;

        protected enum THeaderType
        {
            Device,
            Empty,
            CommandPen
        }

        /// <summary>
        /// True as soon as any communication parameter name starts with TimeLogging or
        /// EventLogging, e.g. a name TimeLoggingInterval; an empty name list gives false.
        /// </summary>
        protected bool isLoggingSupported
        {
            get
            {
                foreach (string strName in m_applicationRemoteControl.getCommunicationParameterNames())
                {
                    if (strName.StartsWith("TimeLogging") || strName.StartsWith("EventLogging"))
                        return true;
                }
                return false;
            }
        }
        #endregion
        #region private member variables
        /// <summary>
        /// Protocol index that was active before switchToMemopenCommunication, written back by
        /// restoreOriginalCommunication.
        /// </summary>
        private int m_nLastCommunicationIndex = 0;
        protected byte m_nStatusActionByte = 0xff;
        protected byte m_nAdditionalDeviceData;
        protected uint m_nLoggingData;

        protected IBaseDatabase m_database = null;

        private CWPFInvokeWrapper m_invoker = null;

        /// <summary>
        /// When false, both adapter event handlers return without showing a message box.
        /// </summary>
        protected bool m_bShowErrors = true;

        /// <summary>
        /// Loaded from its own XML file; translateDeviceType sets its language to match m_rm on
        /// every call.
        /// </summary>
        private CWPFLanguageResourceManager m_deviceTranslationRm = null;

        private bool m_bToolIDIsTV = false;
        #endregion
        #region constructors
        /// <summary>
        /// Looks up the remote control, message box provider and module directory by key in the
        /// database. ModuleDirectory uses as, so a missing or non-string value leaves null, while
        /// the two casts throw InvalidCastException on a value of another type. The invoker is
        /// bound to the current WPF application.
        /// </summary>
        public CMemoPenBaseCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm)
        {
            m_connectionGUID            = Guid.NewGuid();
            m_deviceTranslationRm       = new CWPFLanguageResourceManager("MemoryModuleKTAddOn_DeviceTranslation.xml");
            m_invoker                   = new CWPFInvokeWrapper(Application.Current);
            m_database                  = a_database;
            m_applicationRemoteControl  = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            m_messageBoxProvider        = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            m_strModuleDirectory        = m_database.getAdditionalValue("ModuleDirectory") as string;
            m_rm                        = a_rm;
        }
        #endregion
        #region public member functions
        protected bool writeHeader(THeaderType a_headerType)
        {
            return true;
        }

        protected bool readToolID()
        {
            Trace.WriteLine("readToolID");
            return true;
        }

        protected void adjustReadability()
        {
            // Acts only when m_bToolIDIsTV is set; otherwise no flag changes and the recorded list
            // is left as it is.
            if(!m_bToolIDIsTV) return;

            m_unreadableMarkedTreeNodes.Clear();
            foreach(IBaseTreeNode treeNode in m_database.currentTreeTable.nodeList)
            {
                // Only parameters that are readable but not writeable are switched off; writeable
                // parameters keep their flag.
                if(treeNode.treeItemType == TTreeItemTypes.cParameter)
                {
                    if(!treeNode.isItemWriteable && treeNode.isItemReadable) 
                    {
                        treeNode.readFlag = false;       // Set to unreadable
                        m_unreadableMarkedTreeNodes.Add(treeNode);
                    }
                }
            }
        }

        protected void restoreReadability()
        {
            // Resets only the nodes recorded by adjustReadability, so flags changed elsewhere are
            // not touched; with an empty list nothing happens.
            foreach(IBaseTreeNode treeNode in m_unreadableMarkedTreeNodes)
                treeNode.readFlag = true;    // Set to readable

            m_unreadableMarkedTreeNodes.Clear();
        }

        protected bool checkTypeOfMempen()
        {
            Trace.WriteLine("checkTypeOfMempen");
            return true;
        }

        protected bool checkLargeMempenForParameters()
        {
            // If the ParametersInLargeMempen setting is false, no pen check is needed and the
            // result is true. bool.Parse accepts only True or False text, in any case, and throws
            // FormatException on anything else.
            if(!bool.Parse(m_applicationRemoteControl.getCommunicationParamameter("ParametersInLargeMempen")))
                return true;

            // Synchronous read through the memo pen adapter, so switchToMemopenCommunication must
            // have run. A null answer returns false without a message; a false answer shows the
            // not-large-pen error and returns false.
            string strIsLarge = m_easyCommAdapter.readSyncWithMessageQueue("isLargeMempen");
            if(strIsLarge == null) return false;

            bool bIsLarge = bool.Parse(strIsLarge);
            if(!bIsLarge)
                m_messageBoxProvider.Show(m_rm.getString("strNotLargePenError"), m_rm.getString("strNotLargePenErrorDesc"),
                                          m_rm.getString("strError"),
                                          ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);

            return bIsLarge;
        }

        protected bool showWriteHeaderDlg(string a_strDlgTitle, bool a_bLogging)
        {
            return true;
        }
        #endregion
        #region private member functions
        protected virtual void processStateMachine(bool a_bActionSuccessfull)
        {
            throw new InvalidOperationException();
        }
        #region event callbacks
        private void easyCommAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            if(!m_bShowErrors) return;

            m_messageBoxProvider.Show(a_EventArgs.error, m_rm.getString("strError"),
                                      ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
         }

        private void easyCommAdapter_readResultEvent(object a_Sender, IReadItemEventArg a_EventArgs)
        {
            if(!m_bShowErrors) return;

            m_messageBoxProvider.Show(a_EventArgs.ToString(), m_rm.getString("strError"),
                                      ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
         }
        #endregion
        #endregion
        #region protected member functions
        protected string translateDeviceType(string a_strDeviceType)
        {
            // The language follows m_rm on each call, so a language change is picked up; an
            // unknown device type gives null, not the input text.
            m_deviceTranslationRm.setLanguage(m_rm.currentLanguage);
            if(m_deviceTranslationRm.containsString(a_strDeviceType))
                return m_deviceTranslationRm.getString(a_strDeviceType);

            return null;
        }

        protected void actionCompletedCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            Trace.WriteLine("Entering CMemoPenBaseCommand::actionCompletedCallback");

            IOperatingMode operatingMode = (IOperatingMode)m_database.getAdditionalValue("OperatingMode");

            // A completion with a converted version returns before the state machine is advanced.
            if(a_bVersionConverted) return;

            // processStateMachine runs through the invoker with true only when the result is
            // AsyncCommResult.OK; every other result passes false. The base processStateMachine
            // throws InvalidOperationException, so this path relies on an override.
            m_invoker.invoke(new processStatMachineDelegate(processStateMachine), new object[] { Convert.ToBoolean(a_result == AsyncCommResult.OK ? 1 : 0) });
            Trace.WriteLine("CMemoPenBaseCommand::Leaving actionCompletedCallback");
        }

        protected void restoreOriginalCommunication()
        {
            // Detaches the error handler, then disposes and drops the adapter and writes back the
            // saved protocol index; without a prior switch the adapter is null and the first line
            // fails.
            m_easyCommAdapter.errorResultEvent -= new ErrorEventHandler(easyCommAdapter_errorResultEvent);
            ((IDisposable)m_easyCommAdapter).Dispose();
            m_easyCommAdapter = null;

            m_database.currentMainTable.sdcCurrentProtocolIndex = m_nLastCommunicationIndex;
        }

        protected void switchToMemopenCommunication()
        {
            Trace.WriteLine("CMemoPenBaseCommand::switchToMemopenCommunication");

            int nIndex = 0;
            bool bFound = false;
            // nIndex counts protocol tables up to the first one whose library equals LIBRARY; e.g.
            // a match in the third table gives 2. With no match the method throws before any state
            // changes.
            foreach(IBaseSdcTable protocolTable in m_database.currentMainTable.sdcProtcolTables)
            {
                if(protocolTable.library == LIBRARY)
                {
                    bFound = true;
                    break;
                }
                nIndex ++;
            }
            if(!bFound)
                throw new Exception("Unable to find the _SDC Communication with the " + LIBRARY + " Communication");

            // The current index is saved before switching so restoreOriginalCommunication can
            // return to it. A failure while setting the new index is shown in a message box, and
            // the method carries on.
            m_nLastCommunicationIndex = m_database.currentMainTable.sdcCurrentProtocolIndex;
            try
            {
                m_database.currentMainTable.sdcCurrentProtocolIndex = nIndex;
            }
            catch(Exception exc)
            {
                MessageBox.Show(exc.Message + " : " + exc.StackTrace);
            }
            Trace.WriteLine("CMemoPenBaseCommand::switchToMemopenCommunication 1");
            // The adapter is fetched after the new index is set, and then receives the error and
            // read-result handlers.
            m_easyCommAdapter = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");
            Trace.WriteLine("CMemoPenBaseCommand::switchToMemopenCommunication 2");
            m_easyCommAdapter.errorResultEvent   += new ErrorEventHandler(easyCommAdapter_errorResultEvent);
            m_easyCommAdapter.readAsyncResultEvent += new ReadResultEventHandler(easyCommAdapter_readResultEvent);
            m_easyCommAdapter.invokeObject        = (CWPFInvokeWrapper)Application.Current;
            Trace.WriteLine("CMemoPenBaseCommand::Leaving switchToMemopenCommunication");
        }
        #endregion
        #region internal member functions
        internal void showConnectionDlg()
        {
            switchToMemopenCommunication();
            // The memo pen protocol stays active while the connection dialog runs;
            // restoreCommunicationCallback undoes the switch when the dialog completes, whatever
            // its result.
            m_applicationRemoteControl.beginShowConnectionDialog(new asyncCommunicationDelegate(restoreCommunicationCallback), null);
        }
        #endregion
        #region private member functions
        private void restoreCommunicationCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            restoreOriginalCommunication();
        }
        #endregion
        #region delegates
        private delegate void processStatMachineDelegate(bool a_bSuccessful);
        #endregion
    }
}
