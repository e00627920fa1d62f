/*
 * Shows an info bar whose content comes from the database's current main table and refreshes it
 * whenever application or database events fire. The constructor subscribes handlers that each just
 * call updateContent, which finds a method named infobarView on the table by reflection, passes it
 * to executeViewFunction, then shows getContent's result and collapses the bar when that result is
 * null.
 */
#pragma warning disable 1591

using System;

namespace IXRIRIO.View4
{
    public partial class CInfoBarViewContentPresenter : TrovisView4Logic.CBaseViewContentPresenter
    {
        #region variables

        private const int DEFAULT_VIEW_HEIGHT = 42;

        private const int DEFAULT_VIEW_WIDTH = 300;

        #endregion variables

        #region constructors

        public CInfoBarViewContentPresenter()
        {
            this.setDatabase(CProgramm.database);

            InitializeComponent();

            CProgramm.applicationControlManager.allChangedEvent += new EventHandler<TV4Interfaces.CRebuildAllEventArgs>(viewChangeManager_allChanged);
            CProgramm.applicationControlManager.parametersRebuildAndTreeVisualsEvent += new EventHandler(viewChangeManager_listViewRebuildAndTreeVisuals);

            // Without a database only the two application control events above are subscribed; the
            // language, command-done, user-level and version subscriptions below depend on it.
            if (CProgramm.database == null)
            {
                return;
            }

            CProgramm.database.languageChangedEvent += new EventHandler(database_languageChangedEvent);

            CProgramm.applicationControlManager.communicationManager.communicationCommandDoneEvent += new TrovisView4Logic.CTV4CommunicationManager.communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
            CProgramm.database.userLevelChangedEvent += new EventHandler(database_userLevelChangedEvent);
            CProgramm.applicationControlManager.versionChangedEvent += new EventHandler(versionTable_versionChangedEvent);

        }

        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            updateContent();
        }

        private void database_userLevelChangedEvent(object sender, EventArgs e)
        {
            updateContent();
        }

        private void communicationThread_communicationCommandDoneEvent(object a_sender, TrovisView4Logic.CCommandDoneEventArgs a_args)
        {
            updateContent();
        }


        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateContent();
        }

        private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            updateContent();
        }

        private void viewChangeManager_allChanged(object sender, EventArgs e)
        {
            updateContent();
        }

        #endregion constructors

        #region methods

        public void updateContent()
        {
            // The table is read again on every refresh, so each event reflects whichever table is
            // current at that moment.
            var obj = CProgramm.database.currentMainTable;

            // GetMethod searches the table's runtime type, so the view function that runs depends
            // on which table class is current.
            executeViewFunction(obj.GetType().GetMethod("infobarView"), obj);

            Content = getContent();
            // With no content the bar collapses and takes no layout space; a later refresh that
            // yields content makes it visible again.
            if (Content == null)
            {
                Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            Visibility = System.Windows.Visibility.Visible;
        }



        #endregion methods
    }
}

#pragma warning restore 1591
