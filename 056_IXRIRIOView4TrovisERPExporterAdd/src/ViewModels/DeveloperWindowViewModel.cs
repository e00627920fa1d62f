/*
 * Backs a developer window that switches the application's data manager between mock and
 * HTTP-backed implementations and sends test requests by hand. The constructor derives the
 * starting mode from the data manager already held by the shared DataManagerService. Changing
 * DataManagerMode later replaces that shared instance, so every other user of the service sees the
 * swap. Two commands send a serial-number request and a free-text Microsoft request off the UI
 * thread, publish the responses as bindable strings, and disable their search buttons while a
 * request runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels
{
	public class DeveloperWindowViewModel : CNotifyPropertyChangedObject
	{
		#region Constructors (1) 

		public DeveloperWindowViewModel( DataManagerService a_dataManagerService, IExportService a_exportService, IMicrosoftAuthenticationService a_authenticationService )
		{
			// The argument is cast to the concrete MicrosoftAuthenticationService, so passing any
			// other IMicrosoftAuthenticationService implementation throws InvalidCastException
			// here.
			m_authenticationService = (MicrosoftAuthenticationService)a_authenticationService;
			m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException( nameof(a_dataManagerService), "The DataManagerService argument may not be null!" );
			m_exportService = a_exportService ?? throw new ArgumentNullException( nameof(a_exportService), "The IExportService argument may not be null!" );

			//
			// The mode is determined by the current mode of the application's data manager.
			//
			m_dataManagerMode = this.m_dataManagerService.DataManager switch
			{
				Model.MockDataManager => ViewModels.DataManagerMode.Mock,
				Model.ERPDataManager => ViewModels.DataManagerMode.HttpRequest,
				_ => ViewModels.DataManagerMode.Microsoft
			};

			//
			// Create commands.
			//
			this.GetHttpResponseCommand = new CRelayCommand( GetHttpResponse );
            this.GetMicrosoftHttpResponseCommand = new CRelayCommand( GetMicrosoftHttpResponse );
        }

		#endregion Constructors 

		#region Properties (12) 

		/// <summary>
		/// The starting value comes from the constructor's type match: a MockDataManager yields
		/// Mock, an ERPDataManager yields HttpRequest, and any other manager yields Microsoft.
		/// </summary>
		public DataManagerMode DataManagerMode
		{
			get => this.m_dataManagerMode;
            set
			{
				// Equal values return early, so re-selecting the current mode keeps the existing
				// data manager instance and its state.
				if( value != this.m_dataManagerMode )
				{
					this.m_dataManagerMode = value;
					// The change event is raised before the data manager is replaced. HttpRequest
					// then installs a new ERPDataManager, and every other mode installs a new
					// MockDataManager.
					this.raisePropertyChangedEvent( nameof( this.DataManagerMode ) );

					//
					// Create a new application's data manager instance.
					//
					this.m_dataManagerService.DataManager = m_dataManagerMode == DataManagerMode.HttpRequest ? new Model.ERPDataManager() : new Model.MockDataManager();
				}
			}
		}

		public ICommand GetHttpResponseCommand { get; }
        public ICommand GetMicrosoftHttpResponseCommand { get; }

		public string HttpResponse
		{
			get => this.m_httpResponse;
			private set => this.setProperty( ref m_httpResponse, value, nameof( this.HttpResponse ) );
		}

		public bool IsLoadingData
		{
			get => this.m_isLoadingData;
			private set => this.setProperty( ref m_isLoadingData, value, nameof( this.IsLoadingData ) );
		}

		/// <summary>
		/// The list is built lazily on first read and then cached. If the data manager is not a
		/// MockDataManager at that moment, the getter returns null and tries again on the next
		/// read. Once built, the list is not rebuilt when DataManagerMode changes later.
		/// </summary>
		public ObservableCollection<MockFileViewModel> MockFiles
		{
			get
			{
				if( this.m_mockFiles == null )
				{
					if( this.m_dataManagerService.DataManager is Model.MockDataManager mockDataManager )
					{
						this.m_mockFiles = new ObservableCollection<MockFileViewModel>();
						foreach( KeyValuePair<string, string> serialNumberAndFileName in mockDataManager.TestFileNameBySerialNumber )
						{
							// Each table entry's key is the serial number and its value is the
							// file name. Both are handed to the item view model together with the
							// export service.
							this.m_mockFiles.Add( new MockFileViewModel( serialNumberAndFileName.Key, serialNumberAndFileName.Value, this.m_exportService ) );
						}
					}
				}

				return this.m_mockFiles;
			}
		}

        public string MicrosoftHttpResponse
        {
            get => this.m_microsoftHttpResponse;
            private set => this.setProperty( ref m_microsoftHttpResponse, value, nameof( this.MicrosoftHttpResponse ) );
        }

        public bool MicrosoftSearchButtonIsEnabled
        {
            get => m_microsoftSearchButtonIsEnabled;
            private set => setProperty( ref m_microsoftSearchButtonIsEnabled, value, nameof( MicrosoftSearchButtonIsEnabled ) );
        }

        public string MicrosoftHttpRequest
        {
            get => m_microsoftHttpRequest;
            set => setProperty( ref m_microsoftHttpRequest, value, nameof( MicrosoftHttpRequest ) );
        }

        public bool SearchButtonIsEnabled
		{
			get => m_searchButtonIsEnabled;
			private set => setProperty( ref m_searchButtonIsEnabled, value, nameof( SearchButtonIsEnabled ) );
		}

        public string SerialNumber
        {
            get => this.m_serialNumber;
            set => this.setProperty( ref m_serialNumber, value, nameof(this.SerialNumber) );
        }

        #endregion Properties 

        #region Methods (2)
        /// <summary>
        /// SearchButtonIsEnabled is cleared for as long as the request runs, so a bound button is
        /// disabled meanwhile. The API call runs through Task.Run, and the awaited result is
        /// assigned after resuming on the caller's context.
        /// </summary>
        private async void GetHttpResponse()
        {
            SearchButtonIsEnabled = false;
            HttpResponse = await Task.Run( () => Model.IxririoAPIManager.GetDataAPIResponseAsync( SerialNumber ) );
            SearchButtonIsEnabled = true;
        }

        /// <summary>
        /// This follows the same pattern as GetHttpResponse. It sends the user-entered
        /// MicrosoftHttpRequest text through the authentication service and toggles
        /// MicrosoftSearchButtonIsEnabled instead.
        /// </summary>
        private async void GetMicrosoftHttpResponse()
        {
            MicrosoftSearchButtonIsEnabled = false;
            MicrosoftHttpResponse = await Task.Run( () => m_authenticationService.SendMicrosoftHttpRequestAsync( MicrosoftHttpRequest ) );
            MicrosoftSearchButtonIsEnabled = true;
        }
        #endregion Methods 

        #region Fields (11) 
        private readonly MicrosoftAuthenticationService m_authenticationService;
        private DataManagerMode m_dataManagerMode;
		private readonly DataManagerService m_dataManagerService;
		private readonly IExportService m_exportService;
		private string m_httpResponse;
		private bool m_isLoadingData = false;
		private ObservableCollection<MockFileViewModel> m_mockFiles;
        private string m_microsoftHttpResponse;
        private string m_microsoftHttpRequest;
        /// <summary>
        /// Both search-button flags start true, so the buttons are usable before any request has
        /// run.
        /// </summary>
        private bool m_searchButtonIsEnabled = true;
		private string m_serialNumber;
        private bool m_microsoftSearchButtonIsEnabled = true;
        #endregion Fields 
    }
}
