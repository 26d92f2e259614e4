/*
 * A startup state that initialises the game data manager with UseLocalData and finishes from the
 * completion callback.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class InitializeGameDataManager : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        SingletonObject<GameDataManager>.Instance.Initialize(Finish, UseLocalData);
    }
}
