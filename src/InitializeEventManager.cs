/*
 * A startup state that requests the league config from the player event manager and finishes from
 * its callback.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class InitializeEventManager : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        SingletonGameObject<PlayerEventManager>.Instance.GetLeagueConfig(Finish);
    }
}
