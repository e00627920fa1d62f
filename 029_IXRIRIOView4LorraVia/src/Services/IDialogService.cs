namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Represents a service that asks the user for files.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// The file the user chose to save to, proposed as the given one; empty when cancelled.
        /// </summary>
        string GetFilePathViaSaveFileDialog(string a_lastFullFileNamePath);
    }
}
