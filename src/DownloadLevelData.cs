/*
 * A startup state that subscribes to LevelDataUpdatedEvent and asks the level data manager for its
 * latest data, passing UseLocalData. It finishes when the event arrives.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadLevelData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        // The listener is added before LoadLatestData so an update raised synchronously from that
        // call is not lost.
        Events.Instance.AddListener<LevelDataUpdatedEvent>(OnLevelDataUpdated, false);
        SingletonGameObject<GameManager>.Instance.LevelDataManager.LoadLatestData(UseLocalData);
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<LevelDataUpdatedEvent>(OnLevelDataUpdated);
    }

    private void OnLevelDataUpdated(LevelDataUpdatedEvent evt)
    {
        Finish();
    }
}
