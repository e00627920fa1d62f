namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Represents a configuration for data manager service.
    /// </summary>
    public interface ITrovisERPExporterConfiguration
    {
        /// <summary>
        /// Gets URL for SharePoint
        /// </summary>
        string GraphSharePointURL { get; }


        /// <summary>
        /// Gets site ID for SharePoint
        /// </summary>
        string SharepointSiteID { get; }

        /// <summary>
        /// Gets AzureAD client ID.
        /// </summary>
        string AzureADClientID { get; }

        /// <summary>
        /// Gets AzureAD scope.
        /// </summary>
        string AzureADScope { get; }

        /// <summary>
        /// Gets AzureAD tenant ID.
        /// </summary>
        string AzureADTenantID { get; }

        /// <summary>
        /// Gets IXRIRIO API SUID URL.
        /// </summary>
        string IxririoAPISUIDURL { get; }

        /// <summary>
        /// Gets IXRIRIO API Core URL.
        /// </summary>
        string IxririoAPICoreURL { get; }

        /// <summary>
        /// Gets credentials for IXRIRIO API.
        /// </summary>
        string IxririoApiCredentials { get; }
    }
}
