using System;
using System.IO;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using UnityEngine;

namespace EvtaTix.Utilities
{
	/// <summary>
	/// Downloaded asset bundles kept on the device. The manifest of the current asset version gives
	/// each bundle's hash; a cached bundle is current while the hash saved beside it matches. Bundles
	/// shipped with the app are in the streaming assets' AssetBundles folder.
	/// </summary>
	public static class AssetBundleCache
	{
		private const string BundledPath = "AssetBundles/";
		private const string HashExtension = ".hash";

		private static AssetBundleManifest _manifest;

		private static string GetCachePath(string bundleName)
		{
			return Constants.Constants.AssetCachePath + bundleName;
		}

		/// <summary>
		/// With useLocal any cached copy counts, as there is no manifest to check it against.
		/// </summary>
		public static bool IsAssetBundleCached(string bundleName, bool useLocal)
		{
			string path = GetCachePath(bundleName);
			if (!FileStorage.IsFileCached(path))
			{
				return false;
			}
			if (useLocal)
			{
				return true;
			}
			return _manifest != null && FileStorage.TryGetCachedData(path + HashExtension) == _manifest.GetAssetBundleHash(bundleName).ToString();
		}

		public static void LoadManifest(byte[] data, Action onComplete)
		{
			SingletonGameObject<GameManager>.Instance.LoadAssetBundleAsync(data, manifestBundle =>
			{
				if (manifestBundle == null)
				{
					DebugLog.LogError("Could not load the asset bundle manifest");
				}
				else
				{
					_manifest = manifestBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
					manifestBundle.Unload(false);
				}
				onComplete.SafeInvoke();
			});
		}

		/// <summary>
		/// The cached copy when it is current, else a download (online) or the shipped copy (useLocal,
		/// or no manifest loaded).
		/// </summary>
		public static void LoadLatestAssetBundle(string bundleName, bool useLocal, Action<AssetBundle> onLoaded, Action onError)
		{
			useLocal |= _manifest == null;
			Action<AssetBundle> deliver = assetBundle =>
			{
				if (assetBundle == null)
				{
					onError.SafeInvoke();
					return;
				}
				onLoaded.SafeInvoke(assetBundle);
			};

			string path = GetCachePath(bundleName);
			if (IsAssetBundleCached(bundleName, useLocal))
			{
				SingletonGameObject<GameManager>.Instance.LoadAssetBundleAsync(File.ReadAllBytes(path), deliver);
			}
			else if (useLocal)
			{
				StreamingAssetsManager.Instance.LoadStreamingAssetBundleAsync(BundledPath + bundleName, deliver);
			}
			else
			{
				DownloadManager.Instance.Download(bundleName, DownloadType.AssetBundle, result =>
				{
					if (!result.Success)
					{
						onError.SafeInvoke();
						return;
					}
					FileStorage.SaveDataToCache(path, result.DataBytes);
					FileStorage.SaveDataToCache(path + HashExtension, _manifest.GetAssetBundleHash(bundleName).ToString());
					SingletonGameObject<GameManager>.Instance.LoadAssetBundleAsync(result.DataBytes, deliver);
				});
			}
		}
	}
}
