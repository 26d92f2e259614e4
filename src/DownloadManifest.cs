/*
 * A startup state that downloads the asset bundle manifest and hands its bytes to
 * AssetBundleCache. On a failed download it falls back to local assets by setting UseLocalAsset,
 * and it finishes on every path.
 */
using HutongGames.PlayMaker;
using EvtaTix.Utilities;

[ActionCategory("Redemption.Startup")]
public class DownloadManifest: StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        // Skipped when offline or when UseLocalAsset is already true, for instance after the asset
        // version download failed in DownloadAssetVersion.
        if (SingletonGameObject<GameManager>.Instance.IsOffline || UseLocalAsset)
        {
            Finish();
            return;
        }

        SingletonGameObject<DownloadManager>.Instance.Download(EvtaTix.Constants.Constants.GS_MANIFEST, DownloadType.Manifest, OnDownloadManifestComplete);
    }

    private void OnDownloadManifestComplete(DownloadResult result)
    {
        if (!result.Success)
        {
            DebugLog.LogWarning("Manifest file download failed, use local assets");
            UseLocalAsset = true;
            Finish();
            return;
        }

        // Finish is the completion callback, so the state ends only once the cache reports the
        // manifest loaded.
        AssetBundleCache.LoadManifest(result.DataBytes, Finish);
    }
}
