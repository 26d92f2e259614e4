using System;

namespace EvtaTix.Utilities
{
	public static class GameSparksUtils
	{
		/// <summary>
		/// The backend's short code of a downloadable file for the given versions (issue C: downloads).
		/// </summary>
		public static string GetShortCode(string fileName, string assetVersion, string dataVersion, DownloadType type)
		{
			throw new NotImplementedException();
		}

		public static string TrimNewLine(string text)
		{
			return text.Trim('\r', '\n');
		}
	}
}
