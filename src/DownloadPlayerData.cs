/*
 * A startup state that calls TryDurableRequests first. On timeout it shows a network error popup
 * and stays unfinished. Otherwise it listens for PlayerDataLoadedEvent and initialises player
 * persistence with the auth manager's user id, finishing when that event arrives.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadPlayerData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        SingletonGameObject<GameSparksManager>.Instance.TryDurableRequests(timeout =>
        {
            if (timeout)
            {
                ShowNetworkErrorPopup();
                return;
            }

            // The listener is only added on the non-timeout path. RemoveListener in OnExit still
            // runs on both paths.
            Events.Instance.AddListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded, false);
            SingletonGameObject<PlayerPersistenceManager>.Instance.Init(SingletonGameObject<GameManager>.Instance.AuthManager.UserId, null);
        });
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
    }

    private void OnPlayerDataLoaded(PlayerDataLoadedEvent evt)
    {
        Finish();
    }
}
