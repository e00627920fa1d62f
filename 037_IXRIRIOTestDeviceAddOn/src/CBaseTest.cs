/*
 * Runs a device test over a list of tree-node test entries and reports progress. The constructor
 * keeps the entry list and database, takes a remote-control object and a message-box provider from
 * the database's additional values by key, and takes an invoke object from the running WPF
 * application's main window. Subclasses implement execute and call onProgress, which raises
 * progressEvent with the given text.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    //------------------------------------------------------------------------------
    internal abstract class CBaseTest
    {
        //------------------------------------------------------------------------------
        public event EventHandler<CProgressEventArgs> progressEvent;

        //------------------------------------------------------------------------------
        protected IList<CTreeNodeTestEntry> m_treeNodeList;
        //------------------------------------------------------------------------------
        protected IApplicationRemoteControl m_applicationRemoteControl;
        //------------------------------------------------------------------------------
        protected IBaseDatabase m_database;
        //------------------------------------------------------------------------------
        protected IMessageBoxProvider m_msgProvider;
        //------------------------------------------------------------------------------
        protected IInvokeObject m_invokeObject;

        //------------------------------------------------------------------------------
        public abstract void execute();

        //------------------------------------------------------------------------------
        internal CBaseTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database)
        {
            m_treeNodeList = a_treeNodeList;
            m_database = a_database;
            // The explicit casts throw InvalidCastException if the stored value does not implement
            // the interface.
            m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            m_msgProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            // Needs System.Windows.Application.Current with a MainWindow set, and that window must
            // be a CWPFInvokeWrapper or this cast throws.
            m_invokeObject = (CommonWPFControls.CWPFInvokeWrapper)(System.Windows.Threading.DispatcherObject)System.Windows.Application.Current.MainWindow;
        }

        //------------------------------------------------------------------------------
        protected void onProgress(string a_strText)
        {
            // With no subscribers nothing is raised, so calling onProgress is harmless.
            if (progressEvent != null)
            {
                progressEvent(this, new CProgressEventArgs { progressText = a_strText });
            }
        }
    }
}
