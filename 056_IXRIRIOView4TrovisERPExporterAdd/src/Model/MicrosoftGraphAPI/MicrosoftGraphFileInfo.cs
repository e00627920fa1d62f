namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MicrosoftGraphAPI;

/// <summary>
/// Contains available information about a file on the GraphAPI.
/// </summary>
public class MicrosoftGraphFileInfo
{
	/// <summary>
	/// Holds only a name and download URL; both are stored as given without checks.
	/// </summary>
	public MicrosoftGraphFileInfo(string a_name, string a_downloadURL)
	{
		Name = a_name;
		DownloadURL = a_downloadURL;
	}

	public string Name { get; }
	public string DownloadURL { get; }
}
