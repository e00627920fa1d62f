namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.GraphAPIJsonDeserialization
{
    /// <summary>
    /// Interface for Microsoft graph API json response, contains values.
    /// </summary>
    interface IMicrosoftGraphAPIJsonResponse
    {
        /// <summary>
        /// Gets values of following response
        /// </summary>
        MicrosoftGraphAPIValue[] Values { get; }

    }
}
