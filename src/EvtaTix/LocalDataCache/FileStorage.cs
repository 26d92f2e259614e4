using System.IO;
using System.Text;

namespace EvtaTix.LocalDataCache
{
	/// <summary>
	/// Files the game caches on the device, by full path. A write that finds the disk full raises
	/// DiskFullError.
	/// </summary>
	public static class FileStorage
	{
		private const int ErrorDiskFull = 0x70;
		private const int ErrorHandleDiskFull = 0x27;
		private const int ErrnoNoSpace = 28;

		public static bool IsFileCached(string path)
		{
			return File.Exists(path);
		}

		/// <summary>
		/// The file's text, or null when it is not cached.
		/// </summary>
		public static string TryGetCachedData(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			return File.ReadAllText(path, Encoding.UTF8);
		}

		public static void SaveDataToCache(string path, string data)
		{
			SaveDataToCache(path, Encoding.UTF8.GetBytes(data));
		}

		public static void SaveDataToCache(string path, byte[] data)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, data);
			}
			catch (IOException e) when (IsDiskFull(e))
			{
				Events.Instance.Raise(new DiskFullError());
			}
		}

		private static bool IsDiskFull(IOException e)
		{
			int code = e.HResult & 0xFFFF;
			return code == ErrorDiskFull || code == ErrorHandleDiskFull || code == ErrnoNoSpace;
		}
	}
}
