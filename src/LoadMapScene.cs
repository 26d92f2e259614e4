/*
 * Declares the StartupCompleteEvent and StartupProgressEvent marker events and the final startup
 * state. That state loads the map scene, and once the map scene loaded event arrives it records
 * analytics, asks for the play button, and waits for the first play press. Leaving the state
 * raises StartupCompleteEvent.
 */
using HutongGames.PlayMaker;
using EvtaTix.GameDesign;

public class StartupCompleteEvent : GameEvent
{ }

[ActionCategory("Redemption.Startup")]
public class LoadMapScene : StartupAction
{
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public StartupScreenController _controller;

    public override void OnEnter()
    {
        Events.Instance.AddListener<MapSceneLoadedEvent>(OnMapSceneLoaded, false);
        SingletonGameObject<GameSceneManager>.Instance.LoadScene(SceneType.MapScene);
    }

    public override void OnExit()
    {
        Events.Instance.RemoveListener<MapSceneLoadedEvent>(OnMapSceneLoaded);
        // Raised on every exit of this state, after the map listener is removed, and
        // WaitForStartupCompleteEvent waits for it.
        Events.Instance.Raise(new StartupCompleteEvent());
    }

    private void OnMapSceneLoaded(MapSceneLoadedEvent evt)
    {
        RecordAnalytics();
        Events.Instance.AddListener<PressPlayEvent>(OnPressPlay, false);
        Events.Instance.Raise(new ShowPlayButtonEvent());
    }

    private void OnPressPlay(PressPlayEvent evt)
    {
        // Removed on the first press so a second press cannot call Finish again.
        Events.Instance.RemoveListener<PressPlayEvent>(OnPressPlay);
        RecordAnalytics("HitPlayButton");
        Finish();
    }
}

/// <summary>
/// A marker event with no fields.
/// </summary>
public class StartupProgressEvent : GameEvent
{ }
