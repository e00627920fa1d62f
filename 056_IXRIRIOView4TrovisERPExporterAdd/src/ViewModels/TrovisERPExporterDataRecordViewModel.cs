/*
 * Wraps one data record for display and exposes a double-click command that starts a SAP export
 * for the record's serial number through the export service. Blank or whitespace serial numbers
 * are ignored. The export task is started without being awaited, so the command returns
 * immediately.
 */
using System;
using System.Dynamic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels
{
	public class TrovisERPExporterDataRecordViewModel : Common.CNotifyPropertyChangedObject
	{
		#region Constructors (1) 

		/// <summary>
		/// The export service is not stored in a field; it is captured only by the command's
		/// lambda.
		/// </summary>
		public TrovisERPExporterDataRecordViewModel( TrovisERPExporterDataRecord a_dataRecord, IExportService a_exportService )
		{
			this.DataRecord = a_dataRecord ?? throw new ArgumentNullException( nameof(a_dataRecord), "The data record may not be null!" );

			//
			// Create commands.
			//
			this.DoubleClickCommand = new CRelayCommand( () =>
			{
				if( !string.IsNullOrWhiteSpace( this.DataRecord.SerialNumber ) )
				{
					_ = a_exportService.ExportDeviceDataFromSapAsync( this.DataRecord.SerialNumber );
				}
			} );
		}

		#endregion Constructors 

		#region Properties (2) 

		public TrovisERPExporterDataRecord DataRecord { get; }

		public ICommand DoubleClickCommand { get; }

		#endregion Properties 
	}
}
