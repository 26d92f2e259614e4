/*
 * A startup state that checks internet reachability, passing 10f to the check. When the result is
 * offline it starts the offline session timer, and it finishes in either case.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class ConnectionTest : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        SingletonGameObject<GameManager>.Instance.AssertInternetReachability(isOnline =>
        {
            if (!isOnline) SingletonGameObject<GameSparksManager>.Instance.StartOfflineSessionTimer();

            Finish();
        }, 10f);
    }
}
