/*
 * Exposes writing the whole device as a command whose availability follows the program-wide
 * control manager and database. The constructor hooks the current tree's root node, its directory
 * and every parameter the tree table lists as dependent for "WRITE", and versionChanging detaches
 * these hooks while versionChanged or versionNotChanged attach them again. Those notifications,
 * plus online-mode and user-level changes, all go through onCanExecuteChanged, so WPF requeries
 * CanExecute, which checks online mode and the root node's writeability.
 */
using System;
using System.Windows.Input;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.Commands
{
    public class CWriteCompleteDeviceCommand : ICommand
    {
        public CWriteCompleteDeviceCommand()
        {
            // Hooks the tree of the version already loaded when the command is created; later
            // versions are handled by the version events subscribed below.
            this.initVersion();

            CProgramm.applicationControlManager.versionChangedEvent += new EventHandler(versionTable_versionChangedEvent);
            CProgramm.applicationControlManager.versionNotChangedEvent += new EventHandler(applicationControlManager_versionNotChangedEvent);
            CProgramm.applicationControlManager.versionChangingEvent += new EventHandler(applicationControlManager_versionChangingEvent);

            CProgramm.applicationControlManager.isOnlineModeChangedEvent += new EventHandler(applicationControlManager_isOnlineModeChangedEvent);
            // The user-level subscription is made once, and only if a database exists at
            // construction; version changes do not renew it.
            if (CProgramm.database != null)
                CProgramm.database.userLevelChangedEvent += new EventHandler(database_userLevelChangedEvent);
        }

        private void applicationControlManager_versionNotChangedEvent(object sender, EventArgs e)
        {
            this.initVersion();
        }

        private void applicationControlManager_versionChangingEvent(object sender, EventArgs e)
        {
            // Detaching before the switch keeps the handlers off the old tree's objects;
            // versionChanged then attaches them to the new tree.
            deinitVersion();
        }

        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            this.initVersion();
        }

        /// <summary>
        /// Must be paired with deinitVersion: a second call without one in between attaches every
        /// handler again and doubles each CanExecuteChanged.
        /// </summary>
        private void initVersion()
        {
            if (CProgramm.database == null) return;
            CProgramm.database.currentTreeTable.rootNode.treeFlagsChangedEvent += new TTreeFlagsChangedDelegate(rootNode_treeFlagsChangedEvent);
            CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.directoryFlagsChangedEvent += new TDirectoryFlagsChangedDelegate(treeItemDirectory_directoryFlagsChangedEvent);

            foreach (IBaseParameter p in CProgramm.database.currentTreeTable.getDependentParameters("WRITE", CProgramm.database.currentTreeTable.rootNode.id, TDependencyResolveFlags.FULL))
            {
                p.parameterValueChangedEvent += new TParameterValueChangedDelegate(p_parameterValueChangedEvent);
            }
        }

        private void deinitVersion()
        {
            if (CProgramm.database == null) return;
            // A fresh delegate still removes the earlier one, because delegates compare equal by
            // target and method, not by instance.
            CProgramm.database.currentTreeTable.rootNode.treeFlagsChangedEvent -= new TTreeFlagsChangedDelegate(rootNode_treeFlagsChangedEvent);
            CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.directoryFlagsChangedEvent -= new TDirectoryFlagsChangedDelegate(treeItemDirectory_directoryFlagsChangedEvent);

            foreach (IBaseParameter p in CProgramm.database.currentTreeTable.getDependentParameters("WRITE", CProgramm.database.currentTreeTable.rootNode.id, TDependencyResolveFlags.FULL))
            {
                p.parameterValueChangedEvent -= new TParameterValueChangedDelegate(p_parameterValueChangedEvent);
            }
        }

        void applicationControlManager_isOnlineModeChangedEvent(object a_sender, EventArgs a_args)
        {
            this.onCanExecuteChanged();
        }

        void p_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            this.onCanExecuteChanged();
        }

        void treeItemDirectory_directoryFlagsChangedEvent(IBaseDirectory a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void rootNode_treeFlagsChangedEvent(IBaseTreeNode a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void database_userLevelChangedEvent(object sender, EventArgs e)
        {
            this.onCanExecuteChanged();
        }

        /// <summary>
        /// Fires only when something listens; off the UI thread it re-invokes itself synchronously
        /// through the invoke object, so subscribers get the event where isInvokeRequired is false.
        /// </summary>
        private void onCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                if (CProgramm.applicationControlManager.invokeObject.isInvokeRequired)
                    CProgramm.applicationControlManager.invokeObject.invoke(new MethodInvoker(this.onCanExecuteChanged));
                else
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #region ICommand Members

        /// <summary>
        /// Disabled while online or without a database; otherwise isItemWriteable decides, which is
        /// why root-node flags, directory flags and WRITE-dependent parameter values all trigger a
        /// requery.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (CProgramm.applicationControlManager.isOnlineMode) return false;
            if (CProgramm.database == null) return false;
            return CProgramm.database.currentTreeTable.rootNode.isItemWriteable;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CProgramm.applicationControlManager.beginWriteCompleteDevice(null, null, true);
        }

        #endregion
    }
}
