/*
 * A startup state that downloads the data version file unless offline. On failure it logs a
 * warning, sets UseLocalData to true and finishes anyway, so startup continues.
 */
using HutongGames.PlayMaker;
using EvtaTix.Utilities;

[ActionCategory("Redemption.Startup")]
public class DownloadDataVersion : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            // The offline path finishes at once without changing UseLocalData.
            Finish();
            return;
        }

        SingletonGameObject<DownloadManager>.Instance.Download(EvtaTix.Constants.Constants.GS_DATA_VERSION, DownloadType.DataVersion, OnDownloadResult);
    }

    private void OnDownloadResult(DownloadResult result)
    {
        if (!result.Success)
        {
            DebugLog.LogWarning("Data version file download failed. Use local data instead");
            UseLocalData = true;
        }

        Finish();
    }
}
