/*
 * A startup state that downloads the asset version file unless the game is offline. A failed
 * download does not stop startup: it logs a warning, sets UseLocalAsset and still finishes.
 */
using HutongGames.PlayMaker;
using EvtaTix.Utilities;

[ActionCategory("Redemption.Startup")]
public class DownloadAssetVersion : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            // Offline skips the download entirely and leaves UseLocalAsset untouched.
            Finish();
            return;
        }

        SingletonGameObject<DownloadManager>.Instance.Download(EvtaTix.Constants.Constants.GS_ASSET_VERSION, DownloadType.AssetVersion, OnDownloadResult);
    }

    private void OnDownloadResult(DownloadResult result)
    {
        if (!result.Success)
        {
            DebugLog.LogWarning("Asset version file download failed.");
            UseLocalAsset = true;
        }

        Finish();
    }
}
