namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// The save dialog of the export, the one of the older export add-on (029).
    /// </summary>
    public class DialogService : LorraVia.Services.DialogService, IDialogService
    {
    }
}
