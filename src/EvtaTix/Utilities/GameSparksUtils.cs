using System.IO;

namespace EvtaTix.Utilities
{
	public static class GameSparksUtils
	{
		/// <summary>
		/// The backend's short code of a downloadable file: the version files by their own name, every
		/// other file by its name without extension and the version of its kind (data or assets), so
		/// that each version's files are uploaded side by side ("LevelHashes_3", "manifest_7").
		/// </summary>
		public static string GetShortCode(string fileName, string assetVersion, string dataVersion, DownloadType type)
		{
			string name = Path.GetFileNameWithoutExtension(fileName);
			switch (type)
			{
				case DownloadType.Data:
					return name + "_" + dataVersion;
				case DownloadType.Manifest:
				case DownloadType.AssetBundle:
					return name + "_" + assetVersion;
				default:
					return name;
			}
		}

		public static string TrimNewLine(string text)
		{
			return text.Trim('\r', '\n');
		}
	}
}
