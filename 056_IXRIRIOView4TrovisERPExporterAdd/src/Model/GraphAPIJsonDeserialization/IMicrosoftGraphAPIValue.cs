namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.GraphAPIJsonDeserialization
{
    /// <summary>
    /// Interface for Microsoft Graph API value. It's used for JsonSerialization.
    /// </summary>
    public interface IMicrosoftGraphAPIValue
    {
        /// <summary>
        /// Gets or sets name of the value.
        /// </summary>
        string Name { get; set; }


        /// <summary>
        /// Gets or sets file of the value.
        /// </summary>
        object File { get; set; }


        /// <summary>
        /// Gets or sets folder of the value.
        /// </summary>
        object Folder { get; set; }


        /// <summary>
        /// Gets or sets download URL of file type value.
        /// </summary>
        string DownloadURL { get; set; }


    }
}
