using System.Windows;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that provides IO handling like file openings.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Gets result of save file dialog with .csv filter.
        /// </summary>
        /// <param name="a_lastDirectoryPath">Last directory path to begin with.</param>
        /// <returns>Returns a <see cref="string"/> of the file path that is been selected.</returns>
        string GetFilePathViaSaveFileDialog(string a_lastDirectoryPath);

        /// <summary>
        /// Gets parent window.
        /// </summary>
        Window Owner { get; }

    }
}
