/*
 * A startup state that subscribes to RegionDataLoadedEvent, asks the region data manager for its
 * latest data with UseLocalData, and finishes on the event.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadRegionData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        // The subscription comes before LoadLatestData so a load that finishes during the call
        // still ends the state.
        Events.Instance.AddListener<RegionDataLoadedEvent>(OnRegionDataLoadedEvent, false);
        SingletonGameObject<GameManager>.Instance.RegionDataManager.LoadLatestData(UseLocalData);
    }

    public override void OnExit()
    {
        base.OnExit();

        Events.Instance.RemoveListener<RegionDataLoadedEvent>(OnRegionDataLoadedEvent);
    }

    private void OnRegionDataLoadedEvent(RegionDataLoadedEvent evt)
    {
        Finish();
    }
}
