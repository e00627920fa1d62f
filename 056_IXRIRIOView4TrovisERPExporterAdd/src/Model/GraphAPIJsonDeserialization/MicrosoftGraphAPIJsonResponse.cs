using System.Text.Json.Serialization;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.GraphAPIJsonDeserialization;

/// <summary>
/// Contains default information for every value on every request for the GraphAPI on 
/// https://graph.microsoft.com/v1.0/users/{0}/drive/items/{1}/children"
/// (First parameter is the website owner email address, 
/// the second is the unique website identification as a string.
/// </summary>
interface IMicrosoftGraphAPIValue
{
	/// <summary>
	/// Name and download URL map to the Graph item fields; the download URL uses the annotated
	/// property name with its "@" prefix.
	/// </summary>
	[JsonPropertyName("name")]
	public string Name { get; set; }

	/// <summary>
	/// File and Folder are kept as untyped objects; only whether each is present tells a file from
	/// a folder.
	/// </summary>
	[JsonPropertyName("file")]
	public object File { get; set; }

	[JsonPropertyName("folder")]
	public object Folder { get; set; }

	[JsonPropertyName("@microsoft.graph.downloadUrl")]
	public string DownloadURL { get; set; }
}

/// <summary>
/// Contains only the important information from a GraphAPI request response.
/// That means: all values from the array in the value property from the json response.
/// All other information is not represented by this object.
/// </summary>
interface IMicrosoftGraphAPIJsonResponse
{
	/// <summary>
	/// Only the "value" array is deserialized; paging and other response fields are dropped.
	/// </summary>
	[JsonPropertyName("value")]
	public MicrosoftGraphAPIValue[] Values { get; set; }
}

/// <summary>
/// <see cref="IMicrosoftGraphAPIValue"/>
/// </summary>
internal class MicrosoftGraphAPIJsonResponse : IMicrosoftGraphAPIJsonResponse
{
	[JsonPropertyName("value")]
	public MicrosoftGraphAPIValue[] Values { get; set; }
}

/// <summary>
/// <see cref="IMicrosoftGraphAPIValue"/>
/// </summary>
public class MicrosoftGraphAPIValue : IMicrosoftGraphAPIValue
{
	[JsonPropertyName("name")]
	public string Name { get; set; }

	[JsonPropertyName("file")]
	public object File { get; set; }

	[JsonPropertyName("folder")]
	public object Folder { get; set; }

	[JsonPropertyName("@microsoft.graph.downloadUrl")]
	public string DownloadURL { get; set; }
}
