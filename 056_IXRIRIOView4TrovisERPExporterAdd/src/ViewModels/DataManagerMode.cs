namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels
{
    /// <summary>
    /// Represents an enum for data manager modes. They are used for DI
    /// </summary>
    public enum DataManagerMode
    {
        /// <summary>
        /// Picks Microsoft graph api data manager.
        /// </summary>
        Microsoft = 0,
        /// <summary>
        /// Picks <see cref="HttpRequestDataManager"/>.
        /// </summary>
        HttpRequest = 1,
        /// <summary>
        /// Picks <see cref="MockDataManager"/>.
        /// </summary>
        Mock = 2
    }
}
