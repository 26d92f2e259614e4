/*
 * A startup state that subscribes to auth events and then starts the auth manager. It finishes
 * only on GSAuthComplete. GSAuthError and OnlineAuthRequired each show a popup and leave the state
 * running, and any other event type is ignored.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class Authenticate : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        // The listener is added before Init, so an event raised while Init runs still reaches this
        // state.
        Events.Instance.AddListener<AuthEvent>(OnAuthComplete, false);
        SingletonGameObject<GameManager>.Instance.AuthManager.Init();
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<AuthEvent>(OnAuthComplete);
    }

    private void OnAuthComplete(AuthEvent evt)
    {
        if (evt.EventType == AuthEvent.Type.GSAuthComplete)
        {
            Finish();
        }
        else if (evt.EventType == AuthEvent.Type.GSAuthError)
        {
            ShowNetworkErrorPopup();
        }
        else if (evt.EventType == AuthEvent.Type.OnlineAuthRequired)
        {
            ShowOnlineRequiredPopup();
        }
    }
}
