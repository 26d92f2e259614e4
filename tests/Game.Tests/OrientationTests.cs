/*
 * Checks how the game reacts to device rotation, and also how TweenController plays and kills its
 * states. Boot sets up a seeded GamePlayer and runs half a second; Rotate sends the "rotate"
 * player command, which turns the screen between 1920 by 1080 landscape and 1080 by 1920 portrait.
 * Components under test are built inactive by Make, their private fields filled by name through
 * Set, then activated so their start-up code sees the values as it would on a prefab. The listener
 * and the native auto-rotate answer are restored in finally blocks so later tests start clean.
 */
using System.Collections.Generic;
using System.Reflection;
using Orientation;
using Tween;
using UnityEngine;
using Xunit;

public class OrientationTests
{
    /// <summary>
    /// The key under which AndroidJavaObject.Answers supplies the phone's auto-rotate setting; one
    /// test sets it false and puts it back to true in finally.
    /// </summary>
    private const string CanAutoRotate = "com.evtatix.redemption.NativeUtils.canAutoRotate";

    private static void Set(object owner, string field, object value) { ContentParts.Set(owner, field, value); }

    private static void Boot()
    {
        GamePlayer.Setup(new GamePlayer.Options { Seed = 1 });
        GamePlayer.Boot();
        Engine.Run(0.5f);
    }

    /// <summary>
    /// A fresh PlayerCommands each call, writing to TextWriter.Null, so rotations produce no output
    /// and share no state.
    /// </summary>
    private static void Rotate() { new PlayerCommands(System.IO.TextWriter.Null).Run("rotate"); }

    /// <summary>An inactive object holding a component, so its fields can be set as a prefab would before it wakes.</summary>
    private static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Deactivated before AddComponent, so Unity does not wake the component until the test has
        // set its fields and activates it.
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    [Fact]
    public void RotatingTheDeviceTurnsTheCanvasItsLayoutAndTheCamerasForTheNewAspect()
    {
        Boot();
        GameCanvas canvas = SingletonGameObject<GameCanvas>.Instance;
        Assert.Equal(ScreenOrientation.LandscapeLeft, canvas.CurrentOrientation);
        Assert.Equal(AspectRatio.SixteenByNine, canvas.Ratio);

        // The start goes on to the map.
        var commands = new PlayerCommands(System.IO.TextWriter.Null);
        Assert.True(Engine.RunUntil(() => PlayerCommands.Shows("PlayButton"), 30));
        Assert.True(commands.Click("PlayButton"));
        Assert.True(Engine.RunUntil(() => UIManager.Instance.MapHUD != null && UIManager.Instance.MapHUD.isActiveAndEnabled, 10), ScreenPrinter.Describe());
        Engine.Run(1f);
        // On the map in landscape the main camera's orthographic size is 4.
        Assert.Equal(4f, Camera.main.orthographicSize);

        // The board's camera sizes itself and the game canvas's camera by the aspect while it is awake.
        Canvas ui = canvas.GetComponent<Canvas>();
        var board = (BoardCamera)PrefabBuilder.Build(typeof(BoardCamera), "BoardCamera", null);
        // The board camera's own Camera is private, read through reflection; after one step it is
        // sized 5.15 for 16:9.
        Camera boardCamera = (Camera)typeof(BoardCamera).GetField("_mainCamera", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);
        Engine.Step();
        Assert.Equal(5.15f, boardCamera.orthographicSize);

        var target = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
        RectTransMatchSize match = Make<RectTransMatchSize>("Match", canvas.GetHUDTransform());
        Set(match, "_rectTransform", canvas.GetComponent<RectTransform>());
        Set(match, "_targetTransforms", new[] { target });
        // The match component copies the canvas rect size onto its targets on activation and one
        // step, giving the panel 1920 by 1080.
        match.gameObject.SetActive(true);
        Engine.Step();
        Assert.Equal(new Vector2(1920, 1080), target.rect.size);

        var raised = new List<UIOrientationChangedEvent>();
        // Kept in a variable so the same delegate can be removed in finally.
        Events.EventDelegate<UIOrientationChangedEvent> listener = raised.Add;
        Events.Instance.AddListener(listener);
        try
        {
            Rotate();
            Assert.Single(raised);
            Assert.Equal(AspectRatio.NineBySixteen, raised[0].NewRatio);
            // The absolute ratio is width over height, 1080 / 1920 = 0.5625, checked to four
            // decimals.
            Assert.Equal(1080f / 1920f, raised[0].NewAbsoulteRatio, 4);
            Assert.Equal(ScreenOrientation.Portrait, canvas.CurrentOrientation);
            Assert.Equal(new Vector2(1080, 1920), target.rect.size);
            // The map's camera is scaled by the new aspect and held inside the portrait zoom limits.
            Assert.Equal(8.5f, Camera.main.orthographicSize, 3);
            // In portrait the board camera and the canvas camera it sizes both sit at 8.47.
            Assert.Equal(8.47f, boardCamera.orthographicSize);
            Assert.Equal(8.47f, ui.worldCamera.orthographicSize);

            Rotate();
            Assert.Equal(2, raised.Count);
            Assert.Equal(AspectRatio.SixteenByNine, raised[1].NewRatio);
            Assert.Equal(ScreenOrientation.LandscapeLeft, canvas.CurrentOrientation);
            // Back in landscape the map camera is 8.5 scaled by 1080 / 1920, about 4.78, not the
            // starting 4, so its size is derived from the portrait one rather than restored.
            Assert.Equal(8.5f * 1080 / 1920, Camera.main.orthographicSize, 3);
            Assert.Equal(5.15f, boardCamera.orthographicSize);
        }
        finally { Events.Instance.RemoveListener(listener); }
    }

    [Fact]
    public void RotationLocksThePhoneSettingAndThePortraitGateKeepTheScreen()
    {
        Boot();
        UIManager ui = SingletonGameObject<UIManager>.Instance;
        GameCanvas canvas = SingletonGameObject<GameCanvas>.Instance;

        // Two locks: freeing one leaves the screen held by the other.
        ui.DisableAllOrientation(UIManager.BlockRotationType.Cinematic);
        ui.DisableAllOrientation(UIManager.BlockRotationType.Default);
        Rotate();
        Assert.Equal(1920, Screen.width);
        // Freeing Cinematic alone keeps landscape; once Default is freed too, the earlier rotation
        // comes through as portrait after one step, with no new Rotate.
        ui.EnableAllOrientation(UIManager.BlockRotationType.Cinematic);
        Engine.Step();
        Assert.Equal(ScreenOrientation.LandscapeLeft, canvas.CurrentOrientation);
        ui.EnableAllOrientation(UIManager.BlockRotationType.Default);
        Engine.Step();
        Assert.Equal(ScreenOrientation.Portrait, canvas.CurrentOrientation);

        // The phone's auto-rotate setting is read again when the app comes back.
        AndroidJavaObject.Answers[CanAutoRotate] = false;
        try
        {
            Engine.SetPaused(true);
            Engine.SetPaused(false);
            Rotate();
            Assert.Equal(1080, Screen.width);
        }
        finally { AndroidJavaObject.Answers[CanAutoRotate] = true; }
        Engine.SetPaused(true);
        Engine.SetPaused(false);
        // After the restored setting is reread on the next resume, the screen and the canvas are
        // in portrait.
        Rotate();
        Assert.Equal(1080, Screen.width);
        Assert.Equal(ScreenOrientation.Portrait, canvas.CurrentOrientation);

        // With portrait gated off the screen is held in landscape.
        SingletonGameObject<GameManager>.Instance.FeatureGates.SetFeatureDisabledByExperiment(FeatureGates.FeatureType.PORTRAIT_MODE);
        ui.EnableAllOrientation();
        Rotate();
        Rotate();
        Assert.Equal(1920, Screen.width);
        Assert.Equal(ScreenOrientation.LandscapeLeft, canvas.CurrentOrientation);
    }

    private static GameObjectsSetter ActiveSetter(GameObject go, bool portrait, bool landscape)
    {
        // Both data sets are marked saved so each applies; the flags give the object's active
        // state per orientation.
        GameObjectsSetter setter = Make<GameObjectsSetter>(go.name + "Setter");
        Set(setter, "_gameObjects", new[] { go });
        Set(setter, "_portraitData", new GameObjectsSetterData { DataIsSaved = true, Active = portrait });
        Set(setter, "_landscapeData", new GameObjectsSetterData { DataIsSaved = true, Active = landscape });
        return setter;
    }

    private static RectTransformSetterData RectData(float w, float h)
    {
        // Centred anchors and pivot with offsets of half the size each way make the rect exactly w
        // by h; 300 by 600 gives offsets -150,-300 and 150,300.
        return new RectTransformSetterData
        {
            DataIsSaved = true, RectPivot = new Vector2(0.5f, 0.5f), RectAnchorMin = new Vector2(0.5f, 0.5f), RectAnchorMax = new Vector2(0.5f, 0.5f),
            RectSizeDelta = new Vector2(w, h), RectOffsetMin = new Vector2(-w / 2, -h / 2), RectOffsetMax = new Vector2(w / 2, h / 2),
            TransformLocalRotation = Quaternion.identity, TransformLocalScale = Vector3.one
        };
    }

    [Fact]
    public void SettersApplyTheirSavedDataPerOrientationSkipUnsavedDataAndFollowTheCanvas()
    {
        Boot();
        var panel = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
        RectTransformSetter rectSetter = Make<RectTransformSetter>("PanelSetter");
        Set(rectSetter, "_rectTransform", panel);
        Set(rectSetter, "_portraitData", RectData(300, 600));
        Set(rectSetter, "_landscapeData", RectData(600, 300));

        var badge = new GameObject("Badge");
        var moved = new GameObject("Moved").transform;
        TransformSetter transformSetter = Make<TransformSetter>("MovedSetter");
        Set(transformSetter, "_transform", moved);
        // The portrait data is left unsaved, so rotating to portrait keeps the landscape position
        // 1,2,0 and shows that unsaved data is skipped.
        Set(transformSetter, "_portraitData", new TransformSetterData());
        Set(transformSetter, "_landscapeData", new TransformSetterData { DataIsSaved = true, TransformLocalPosition = new Vector3(1, 2, 0), TransformLocalRotation = Quaternion.identity, TransformLocalScale = Vector3.one });

        var notchBar = new GameObject("NotchBar");
        notchBar.SetActive(false);

        ComponentSetterController controller = Make<ComponentSetterController>("Layout");
        Set(controller, "_ComponentSetters", new BaseComponentSetter[] { rectSetter, ActiveSetter(badge, true, false), transformSetter });
        // Notched setters are kept apart: a plain rotation leaves the notch bar inactive, and it
        // turns on only when LoadAllComponentData is called with true.
        Set(controller, "_NotchedComponentSetters", new BaseComponentSetter[] { ActiveSetter(notchBar, true, true) });
        controller.gameObject.SetActive(true);

        // Activation applies the landscape data at once, with no engine step.
        Assert.Equal(new Vector2(600, 300), panel.rect.size);
        Assert.False(badge.activeSelf);
        Assert.Equal(new Vector3(1, 2, 0), moved.localPosition);
        Assert.False(notchBar.activeSelf);

        Rotate();
        Assert.Equal(new Vector2(300, 600), panel.rect.size);
        Assert.True(badge.activeSelf);
        Assert.Equal(new Vector3(1, 2, 0), moved.localPosition);
        Assert.False(notchBar.activeSelf);

        controller.LoadAllComponentData(ScreenOrientation.Portrait, true);
        Assert.True(notchBar.activeSelf);

        // With portrait gated off the canvas stays landscape while the screen is portrait: the canvas wins.
        Rotate();
        SingletonGameObject<GameManager>.Instance.FeatureGates.SetFeatureDisabledByExperiment(FeatureGates.FeatureType.PORTRAIT_MODE);
        Rotate();
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        // Zeroing the size first shows the 600 by 300 comes from the new controller applying the
        // canvas's landscape data.
        panel.sizeDelta = Vector2.zero;
        ComponentSetterController late = Make<ComponentSetterController>("Late");
        Set(late, "_ComponentSetters", new BaseComponentSetter[] { rectSetter });
        late.gameObject.SetActive(true);
        Assert.Equal(new Vector2(600, 300), panel.rect.size);
    }

    private static TweenStateData Tween(TweenStateData.TweenTypeEnum type, Vector3 target, float delay, float duration)
    {
        // The Vector2 carries the delay in x and the duration in y.
        return new TweenStateData { TweenType = type, TargetVector3 = target, Time = new Vector2(delay, duration) };
    }

    private static TweenState State(string name, params TweenStateData[] data)
    {
        // Toggle, effect and image arrays start empty rather than null; a test replaces StateFX
        // where it needs particles.
        return new TweenState { Name = name, ToggleObjects = new GameObject[0], StateFX = new ParticleSystem[0], ToggleImages = new UnityEngine.UI.Image[0], TweenData = data };
    }

    private static TweenController Tweener(string name, params TweenState[] states)
    {
        // States are set before activation, so the controller wakes with them in place.
        TweenController tweener = Make<TweenController>(name);
        Set(tweener, "_tweenStates", states);
        tweener.gameObject.SetActive(true);
        return tweener;
    }

    [Fact]
    public void ATweenStateCallsItsCallbacksInOrderWithAnOverrideThenChainsAndDestroysAfterItsParticles()
    {
        // Only the engine is reset, with no Boot, as the tweens need nothing from the game.
        Engine.Reset();
        ParticleSystem sparkles = Make<ParticleSystem>("Sparkles");
        ParticleSystem.MainModule main = sparkles.main;
        main.startLifetime = 0.5f;
        main.playOnAwake = false;
        sparkles.gameObject.SetActive(true);

        // Move waits 0.2 s and runs 0.2 s with both callback flags on; the override below sends it
        // to 5,0,0 instead of 1,0,0.
        TweenStateData move = Tween(TweenStateData.TweenTypeEnum.Move, new Vector3(1, 0, 0), 0.2f, 0.2f);
        move.PreTweenCallback = move.PostTweenCallback = true;
        TweenState enter = State("Enter", move);
        enter.PlayNextState = true;
        TweenState leave = State("Leave", Tween(TweenStateData.TweenTypeEnum.Scale, new Vector3(2, 2, 2), 0f, 0.4f));
        leave.StateFX = new[] { sparkles };
        leave.DestroyOnComplete = true;
        TweenController tweener = Tweener("Badge", enter, leave);
        Engine.Step();

        var calls = new List<string>();
        tweener.OverrideMoveTarget(targetVector3: new Vector3(5, 0, 0), tweenDataToOverride: "Enter");
        // An unknown state name starts nothing, so "wrong" never lands in the calls.
        tweener.Play("Missing", callback: () => calls.Add("wrong"));
        Assert.False(tweener.IsTweening);
        tweener.Play("Enter", preTweenCallback: () => calls.Add("pre"), callback: () => calls.Add("post"), onDestroyCallback: () => calls.Add("destroy"));
        Assert.True(tweener.IsTweening);
        // At 0.1 s nothing has run; by 0.3 s the pre callback has run after the delay; by 0.6 s
        // the post callback has run, the move ends at 5,0,0 and the chained Leave state has
        // started its sparkles.
        Engine.Run(0.1f);
        Assert.Empty(calls);
        Engine.Run(0.2f);
        Assert.Equal(new[] { "pre" }, calls);
        Engine.Run(0.3f);
        Assert.Equal(new[] { "pre", "post" }, calls);
        Assert.Equal(new Vector3(5, 0, 0), tweener.transform.position);
        Assert.True(sparkles.isPlaying);

        // The chained state has finished its scale: its particles are stopped and the object waits for the last ones.
        Engine.Run(0.4f);
        Assert.Equal(new Vector3(2, 2, 2), tweener.transform.localScale);
        Assert.True(sparkles.particleCount > 0);
        Assert.Equal(new[] { "pre", "post" }, calls);
        // Unity's bool conversion on an object is false once it is destroyed.
        Assert.True(tweener);
        Engine.Run(0.6f);
        Assert.Equal(new[] { "pre", "post", "destroy" }, calls);
        Assert.False(tweener);
    }

    [Fact]
    public void KillTweensEventDestroysPlayedTweenersAndSparesDoNotKillAndTheNeverPlayed()
    {
        Engine.Reset();
        TweenState grow = State("Grow", Tween(TweenStateData.TweenTypeEnum.Scale, new Vector3(3, 3, 3), 0f, 1f));
        TweenController plain = Tweener("Plain", grow);
        TweenController kept = Make<TweenController>("Kept");
        // kept opts out of the kill, and idle is never played, which with _killOnlyIfAlive spares
        // it.
        Set(kept, "_doNotKill", true);
        Set(kept, "_tweenStates", new[] { grow });
        kept.gameObject.SetActive(true);
        TweenController idle = Make<TweenController>("Idle");
        Set(idle, "_killOnlyIfAlive", true);
        Set(idle, "_tweenStates", new[] { grow });
        idle.gameObject.SetActive(true);
        Engine.Step();

        bool finished = false;
        // Only plain and kept are played; one step later the kill event arrives mid-tween.
        plain.Play(callback: () => finished = true);
        kept.Play();
        Engine.Step();
        Events.Instance.Raise(new KillTweensEvent());
        // plain is deactivated and its tween stopped at once, then destroyed within 1.5 s without
        // its completion callback; kept finishes its scale to 3.
        Assert.False(plain.gameObject.activeSelf);
        Assert.False(LeanTween.isTweening(plain.gameObject));
        Engine.Run(1.5f);
        Assert.False(plain);
        Assert.False(finished);
        Assert.True(kept);
        Assert.Equal(new Vector3(3, 3, 3), kept.transform.localScale);
        Assert.True(idle);
    }
}
