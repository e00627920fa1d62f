/*
 * Drives the main exporter view: Microsoft sign-in and sign-out, a serial-number search that
 * starts an export, and display of the loaded data record's items. The constructor wraps each
 * export activity from the export service in a matching view model and wires the commands. It also
 * subscribes to the data manager's DataRecordLoaded event, whose handler moves to the dispatcher
 * thread before setting DataRecord. Setting DataRecord builds a sorted, optionally filtered
 * collection view over the record's items and refreshes the count text. A DispatcherTimer started
 * at login and restarted on every search logs the user out after HOURS_UNTIL_LOGOUT hours.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Properties;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;
using IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels
{
    public class TrovisERPExporterViewModel : CNotifyPropertyChangedObject
    {
        #region Constructors (1)

        public TrovisERPExporterViewModel( IDataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService, IMicrosoftAuthenticationService a_authenticationService, IMicrosoftGraphAPIService a_microsoftGraphAPIService )
        {
            m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException( nameof(a_dataManagerService), "The IDataManagerService argument may not be null!" );
            m_authenticationService = a_authenticationService ?? throw new ArgumentNullException( nameof(a_authenticationService), "The ITrovisERPExporterAuthenticationService argument may not be null!" );
            m_microsoftGraphAPIService = a_microsoftGraphAPIService ?? throw new ArgumentNullException( nameof(a_microsoftGraphAPIService), "The IMicrosoftGraphAPIService argument may not be null!" );
            // The timer is not started here; it starts only at successful login or on a search.
            // With this interval, the first Tick comes 8 hours after the most recent Start.
            m_lastExportTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromHours( HOURS_UNTIL_LOGOUT )
            };

            //
            // Provide access to the export service and get the export activities it provides.
            //
            this.ExportService = a_exportService ?? throw new ArgumentNullException( nameof(a_exportService), "The IExportService argument may not be null!" );
            // The two known activity types get dedicated view models. Any other activity is cast
            // to IExportActivity, which throws InvalidCastException for an activity that does not
            // implement it.
            foreach( IActivity activity in a_exportService.ExportActivities )
            {
                if( activity is ValidateDataActivity validateDataActivity )
                {
                    m_exportActivityViewModels.Add( new ValidateDataActivityViewModel( validateDataActivity ) );
                }
                else if( activity is ResetDeviceToDeliveryStateActivity resetDeviceToDeliveryStateActivity )
                {
                    m_exportActivityViewModels.Add( new ResetDeviceToDeliveryStateViewModel( resetDeviceToDeliveryStateActivity ) );
                }
                else
                {
                    m_exportActivityViewModels.Add( new DefaultExportActivityViewModel( (IExportActivity)activity ) );
                }
            }
            // Activities is the shared default view of the collection, so any other binding to the
            // same collection sees the same current item, sorting and filtering.
            this.Activities = CollectionViewSource.GetDefaultView( m_exportActivityViewModels );

            //
            // Create commands.
            //
            this.LogInCommand = new CRelayCommand( LogInCommandActionAsync );
            this.LogOutCommand = new CRelayCommand( LogOutCommandActionAsync );
            this.GetDataRecordCommand = new CRelayCommand( GetDataRecordCommandAction, GetDataRecordCommandCanExecuteAction );
            // Setting the toggle property does not refilter by itself. This command runs
            // UpdateDataRecordItemsFilter, which reads the toggle's current value.
            this.HideDataRecordItemsThatWillNotBeExportedCommand = new CRelayCommand( UpdateDataRecordItemsFilter );
            this.UpdateConfigFilesCommand = new CRelayCommand( UpdateConfigFilesAsync );

            m_lastExportTimer.Tick += LastExportTimerTick;

            // This call must come after the activity view models are created, so that they receive
            // their localized strings in the same pass.
            InitializeLanguageDependentStrings();

            //
            // Handle data records from the data manager.
            //
            this.m_dataManagerService.DataRecordLoaded += ( sender, e ) =>
            {
                // The update is marshalled to the dispatcher thread, so DataRecord and its
                // collection view are created and changed on the thread that owns the bound UI.
                a_trovisViewModuleService.InvokeInDispatcherThread( () =>
                {
                    this.DataRecord = m_dataManagerService.DataRecord;
                    // A blank serial number in the loaded record leaves the user's typed
                    // SerialNumber unchanged.
                    if( !string.IsNullOrWhiteSpace( this.DataRecord.SerialNumber ) )
                    {
                        this.SerialNumber = this.DataRecord.SerialNumber;
                    }
                });
            };

            // No record exists yet and the toggle field is still false, so this sets the count
            // text to "0".
            UpdateDataRecordItemsCountText();
        }

        #endregion Constructors 

        #region Properties (27)

        public System.ComponentModel.ICollectionView Activities { get; }

        public string AuthenticationErrorMessage
        {
            get => m_authenticationErrorMessage;
            private set => setProperty( ref m_authenticationErrorMessage, value, nameof(this.AuthenticationErrorMessage) );
        }

        public ITrovisERPExporterDataRecord DataRecord
        {
            get => this.m_dataRecord;
            private set
            {
                setProperty( ref m_dataRecord, value, nameof(this.DataRecord) );
                // This takes the shared default view of SourceItems. GetDefaultView returns null
                // for a null source; in that case no sort or filter is set and the count text
                // keeps its previous value.
                this.DataRecordItems = (ListCollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView( this.DataRecord.SourceItems );
                if( this.DataRecordItems != null )
                {
                    // The sort is set before filtering, and assigning CustomSort or Filter each
                    // make the view refresh its items.
                    this.DataRecordItems.CustomSort = new TrovisERPExporterDataRecordItemsComparer();
                    UpdateDataRecordItemsFilter();
                }
            }
        }

        public ListCollectionView DataRecordItems
        {
            get => this.m_dataRecordItems;
            private set => setProperty( ref m_dataRecordItems, value, nameof(this.DataRecordItems) );
        }

        public string DataRecordItemsCountText
        {
            get => m_dataRecordItemsCountText;
            private set => setProperty( ref m_dataRecordItemsCountText, value, nameof(DataRecordItemsCountText) );
        }

        public IExportService ExportService { get; }

        public ICommand GetDataRecordCommand { get; }

        public ICommand HideDataRecordItemsThatWillNotBeExportedCommand { get; }
        public bool IsAuthenticated
        {
            get => m_isAuthenticated;
            private set => setProperty( ref m_isAuthenticated, value, nameof(this.IsAuthenticated) );
        }

        public bool IsAuthenticationFailed
        {
            get => m_isAuthenticationFailed;
            private set => setProperty( ref m_isAuthenticationFailed, value, nameof(this.IsAuthenticationFailed) );
        }

        /// <summary>
        /// Every set, even to the same value, writes the user setting and saves it to disk. The
        /// collection view is not refiltered here; that happens through
        /// HideDataRecordItemsThatWillNotBeExportedCommand.
        /// </summary>
        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get => m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
            set
            {
                setProperty( ref m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked, value, nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked) );
                Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = value;
                Settings.Default.Save();
            }
        }
        public bool IsLogInButtonEnabled
        {
            get => m_isLogInButtonEnabled;
            private set => setProperty( ref m_isLogInButtonEnabled, value, nameof(this.IsLogInButtonEnabled) );
        }

        public bool IsUpdateActive
        {
            get => m_isUpdateActive;
            private set => setProperty( ref m_isUpdateActive, value, nameof(IsUpdateActive) );
        }

        public bool LastUpdateFailed
        {
            get => m_lastUpdateFailed;
            private set => setProperty( ref m_lastUpdateFailed, value, nameof(LastUpdateFailed) );
        }

        public string LogInButtonText
        {
            get => m_logInButtonText;
            private set => setProperty( ref m_logInButtonText, value, nameof(this.LogInButtonText) );
        }

        public string LogOutMenuItemText
        {
            get => this.m_logOutMenuItemText;
            private set => this.setProperty( ref m_logOutMenuItemText, value, nameof(this.LogOutMenuItemText) );
        }

        public ICommand LogInCommand { get; }

        public ICommand LogOutCommand { get; }

        public string SearchButtonText
        {
            get => this.m_searchButtonText;
            private set => this.setProperty( ref m_searchButtonText, value, nameof(this.SearchButtonText) );
        }

        public System.Windows.Media.ImageSource ProfilePicture
        {
            get => this.m_profilePicture;
            private set => this.setProperty( ref m_profilePicture, value, nameof(this.ProfilePicture) );
        }

        public string SerialNumber
        {
            get => this.m_serialNumber;
            set => this.setProperty( ref m_serialNumber, value, nameof(this.SerialNumber) );
        }

        public string SerialNumberHeader
        {
            get => m_serialNumberHeader;
            private set => setProperty( ref m_serialNumberHeader, value, nameof(SerialNumberHeader) );
        }

        public ICommand UpdateConfigFilesCommand { get; }

        public string UpdateConfigFilesMenuItemText
        {
            get => this.m_updateConfigFilesMenuItemText;
            private set => this.setProperty( ref m_updateConfigFilesMenuItemText, value, nameof(this.UpdateConfigFilesMenuItemText) );
        }

        /// <summary>
        /// Backing list for Activities. It is filled once in the constructor and walked again by
        /// InitializeLanguageDependentStrings.
        /// </summary>
        private readonly ObservableCollection<ExportActivityViewModel> m_exportActivityViewModels = new ObservableCollection<ExportActivityViewModel>();

        #endregion Properties 

        #region Constants (1) 

        /// <summary>
        /// Interval for m_lastExportTimer: the user is logged out 8 hours after login or the last
        /// search, whichever came later.
        /// </summary>
        private const int HOURS_UNTIL_LOGOUT = 8;

        #endregion Constants 

        #region Fields (18) 

        private readonly IMicrosoftAuthenticationService m_authenticationService;

        private string m_authenticationErrorMessage;

        private readonly IDataManagerService m_dataManagerService;

        private ListCollectionView m_dataRecordItems;

        private ITrovisERPExporterDataRecord m_dataRecord;

        private string m_dataRecordItemsCountText;

        private bool m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;

        private bool m_isAuthenticated = false;

        private bool m_isAuthenticationFailed = false;

        private bool m_isLogInButtonEnabled = true;

        private bool m_isUpdateActive;

        /// <summary>
        /// Looked up by SerialNumber's property name in GetDataRecordCommandCanExecuteAction; any
        /// entry under that key blocks the search.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> m_validationErrors = new Dictionary<string, ICollection<string>>();

        private bool m_lastUpdateFailed = false;

        private string m_logInButtonText;

        private DispatcherTimer m_lastExportTimer;

        private string m_logOutMenuItemText;

        private readonly IMicrosoftGraphAPIService m_microsoftGraphAPIService;

        private System.Windows.Media.ImageSource m_profilePicture;

        private string m_searchButtonText;

        private string m_serialNumber;

        private string m_serialNumberHeader;

        private string m_updateConfigFilesMenuItemText;

        #endregion Fields 

        #region Methods (11) 

        /// <summary>
        /// Stop followed by Start resets the countdown, so each search pushes the automatic logout
        /// a full HOURS_UNTIL_LOGOUT hours away. This also starts the timer if login has not. The
        /// export task is not awaited.
        /// </summary>
        private void GetDataRecordCommandAction()
        {
            m_lastExportTimer.Stop();
            m_lastExportTimer.Start();

            if( this.SerialNumber != null )
            {
                this.ExportService.ExportDeviceDataFromSapAsync( this.SerialNumber );
            }
        }

        private bool GetDataRecordCommandCanExecuteAction()
        {
            // All four conditions must hold. There must be no validation error for SerialNumber
            // and the value must not be blank. It must be at most 15 characters (Length < 16
            // rejects a 16-character number), and no export may already be running.
            return !this.m_validationErrors.ContainsKey(nameof(this.SerialNumber) ) && !string.IsNullOrWhiteSpace( this.SerialNumber ) && this.SerialNumber.Length < 16 && !this.ExportService.IsExportActive;
        }

        /// <summary>
        /// Each label is read from the add-on's language manager by resource key, then the call is
        /// forwarded to every export activity view model, so one call refreshes all labels.
        /// </summary>
        internal void InitializeLanguageDependentStrings()
        {
            LogInButtonText = TrovisERPExporterAddOnResources.LanguageManager.getString( "LogInButtonText" );
            this.LogOutMenuItemText = TrovisERPExporterAddOnResources.LanguageManager.getString( "LogOutMenuItemText" );
            this.SearchButtonText = TrovisERPExporterAddOnResources.LanguageManager.getString( "SearchButtonText" );
            this.SerialNumberHeader = TrovisERPExporterAddOnResources.LanguageManager.getString( "SearchNumberHeader" );
            this.UpdateConfigFilesMenuItemText = TrovisERPExporterAddOnResources.LanguageManager.getString( "UpdateConfigFilesMenuItemText" );

            foreach ( ExportActivityViewModel exportActivityViewModel in m_exportActivityViewModels )
            {
                exportActivityViewModel.InitializeLanguageDependentStrings();
            }
        }

        private void LastExportTimerTick( object sender, EventArgs e )
        {
            // Expiry runs the same logout as the menu command, which also stops the timer so it
            // does not fire again.
            LogOutCommandActionAsync();
        }

        /// <summary>
        /// The login button is disabled for the whole attempt. On failure, the exception message is
        /// placed into the localized LogInFailed text, the failure flags are set, and the method
        /// returns before the logout timer starts. On success, the timer starts and the profile
        /// picture is awaited. Only after that are IsAuthenticated, IsAuthenticationFailed and the
        /// button state updated.
        /// </summary>
        public async Task LogInAsync()
        {
            this.IsLogInButtonEnabled = false;

            //
            // Awaiting the authentication result and a possible profile picture of the user.
            //
            try
            {
                await m_authenticationService.AuthenticateAsync();
            }
            catch( Exception e )
            {
                IsAuthenticated = false;
                IsAuthenticationFailed = true;
                AuthenticationErrorMessage = string.Format( TrovisERPExporterAddOnResources.LanguageManager.getString( "LogInFailed" ), e.Message );
                IsLogInButtonEnabled = true;
                return;
            }

            m_lastExportTimer.Start();

            this.ProfilePicture = await m_authenticationService.GetProfilePictureAsync();
            this.IsAuthenticated = true;
            this.IsAuthenticationFailed = false;
            this.IsLogInButtonEnabled = true;
        }

        /// <summary>
        /// The config update starts after the login attempt ends, whether it succeeded or failed.
        /// UpdateConfigFilesAsync is async void, so this method does not wait for it.
        /// </summary>
        async void LogInCommandActionAsync()
        {
            await LogInAsync();
            UpdateConfigFilesAsync();
        }

        /// <summary>
        /// The service logout is awaited first. The timer stop and the cleared authentication state
        /// and picture follow only once it completes.
        /// </summary>
        async void LogOutCommandActionAsync()
        {
            await m_authenticationService.LogOutAsync();
            m_lastExportTimer.Stop();
            this.IsAuthenticated = false;
            this.ProfilePicture = null;
        }

        /// <summary>
        /// IsUpdateActive is true while the update runs. Any exception is caught and recorded only
        /// as LastUpdateFailed = true, so IsUpdateActive is reset on both paths. A successful run
        /// clears an earlier failure.
        /// </summary>
        private async void UpdateConfigFilesAsync()
        {
            IsUpdateActive = true;
            try
            {
                await TrovisERPExporterConfigurationManager.GetConfigurationFileManager( m_microsoftGraphAPIService ).UpdateConfigFiles();
                LastUpdateFailed = false;
            }
            catch
            {
                LastUpdateFailed = true;
            }
            IsUpdateActive = false;
        }

        /// <summary>
        /// With the hide toggle on, the visible items are counted by enumerating the filtered view.
        /// For example, 3 of 10 source items passing the filter gives "3 / 10", and with no record
        /// the total is empty, giving "0 / ". With the toggle off, only the source item count is
        /// shown, or "0" when there is no record or no items.
        /// </summary>
        private void UpdateDataRecordItemsCountText()
        {
            if( this.m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked )
            {
                int count = 0;
                if( this.DataRecordItems != null )
                {
                    foreach( object obj in this.DataRecordItems )
                    {
                        count++;
                    }
                }

                //
                // Show the number of the visible items and the number of all items.
                //
                this.DataRecordItemsCountText = $"{count} / {this.DataRecord?.SourceItems?.Count()}";
            }
            else
            {
                //
                // Show the number of all items.
                //
                this.DataRecordItemsCountText = this.DataRecord?.SourceItems?.Count().ToString() ?? "0";
            }
        }

        /// <summary>
        /// Nothing happens while no collection view exists, and the count text is not touched then.
        /// Assigning Filter makes the view re-evaluate every item, after which the count text is
        /// recomputed from the new view contents.
        /// </summary>
        private void UpdateDataRecordItemsFilter()
        {
            if( this.DataRecordItems != null )
            {
                if( !this.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked )
                {
                    this.DataRecordItems.Filter = null;
                }
                else
                {
                    // An item is kept when it carries any status info or has every bit of
                    // ReadyForExport set in ExportState; the predicate reads the toggle each time
                    // it runs. Every item in the view must be a TrovisERPExporterDataRecordItem,
                    // or the cast throws.
                    this.DataRecordItems.Filter = a_object =>
                    {
                        var dataRecordItem = (TrovisERPExporterDataRecordItem)a_object;
                        return dataRecordItem.GetStatusInfo().Any() ||
                            !this.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked || (dataRecordItem.ExportState & TrovisERPExporterDataRecordItemStates.ReadyForExport) == TrovisERPExporterDataRecordItemStates.ReadyForExport;
                    };
                }

                UpdateDataRecordItemsCountText();
            }
        }

        #endregion Methods 
    }
}
