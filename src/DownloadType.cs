/// <summary>
/// What a file fetched from the backend is.
/// </summary>
public enum DownloadType
{
	Data,
	DataVersion,
	AssetVersion,
	Manifest,
	AssetBundle
}
