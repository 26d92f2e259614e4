/*
 * A startup state that loads the shared UI asset bundle into ContentManager. In the editor it can
 * load from Resources instead. Offline forces the local bundle, and both success and failure
 * finish the state.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using EvtaTix.Utilities;

[ActionCategory("Redemption.Startup")]
public class DownloadSharedAssets : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        var sharedUIAssetName = GameSceneManager.GetSharedUIAssetBundleName();

        // The editor path bypasses AssetBundleCache and the offline check and finishes immediately
        // after loading from Resources.
        if (GameManager.UseLocalAssetBundlesInEditor)
        {
            ContentManager.Instance.LoadFromResources(sharedUIAssetName);
            Finish();
            return;
        }

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            // Offline sets UseLocalAsset here so the cache call below is asked for the local
            // bundle.
            UseLocalAsset = true;
        }

        AssetBundleCache.LoadLatestAssetBundle(sharedUIAssetName, UseLocalAsset, assetBundle =>
        {
            ContentManager.Instance.LoadFromDownloadedAssetBundle(assetBundle, sharedUIAssetName);
            // Unload(false) releases the bundle but keeps objects already loaded from it, which
            // ContentManager has just taken.
            assetBundle.Unload(false);
            Finish();
        }, () =>
        {
            // The error path also finishes, so startup continues without the shared UI bundle.
            DebugLog.LogError("Error loading shared UI asset bundle!");
            Finish();
        });
    }
}
