/*
 * A startup state that loads the game variables data and has the game manager parse the returned
 * string. It then refreshes push tokens and finishes.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadGameVariables : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        SingletonObject<GameDataManager>.Instance.LoadData(EvtaTix.Constants.Constants.GS_GAME_VARIABLES, OnDownloadResult);
    }

    private void OnDownloadResult(string data)
    {
        SingletonGameObject<GameManager>.Instance.ParseGameVariables(data);
        // Push tokens are refreshed in both branches. The first-start flag only decides whether
        // HasRequestedPushOnFirstGameStart is set to true before the refresh, so on every later
        // start only the refresh runs.
        if (!SingletonGameObject<PlayerPersistenceManager>.Instance.HasRequestedPushOnFirstGameStart)
        {
            SingletonGameObject<PlayerPersistenceManager>.Instance.HasRequestedPushOnFirstGameStart = true;
            SingletonGameObject<SDKManager>.Instance.RefreshPushTokensOnStartup();
        }
        else
        {
            SingletonGameObject<SDKManager>.Instance.RefreshPushTokensOnStartup();
        }
        Finish();
    }
}
