using System;

namespace EvtaTix.Utilities
{
	/// <summary>
	/// Downloaded asset bundles kept on the device (issue C: downloads).
	/// </summary>
	public static class AssetBundleCache
	{
		public static bool IsAssetBundleCached(string bundleName, bool useLocal)
		{
			throw new NotImplementedException();
		}
	}
}
