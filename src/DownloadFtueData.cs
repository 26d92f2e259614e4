/*
 * A startup state that subscribes to FTUEDataLoadedEvent, then initialises the FTUE manager and
 * finishes when that event arrives. The listener is removed on exit.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadFtueData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        // Subscribing before Init means a load that completes inside Init still finishes the
        // state.
        Events.Instance.AddListener<FTUEDataLoadedEvent>(OnFtueDataDownloaded, false);
        SingletonGameObject<FTUEManager>.Instance.Init();
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<FTUEDataLoadedEvent>(OnFtueDataDownloaded);
    }

    private void OnFtueDataDownloaded(FTUEDataLoadedEvent evt)
    {
        Finish();
    }
}
