// What the map scene holds, as the scene is saved: the map controller; the geometry (waypoints, the
// navigation map, the region overlays, the props as sprites with 2D colliders at world positions, an
// obstacle group and a custom prop group); the character manager, whose character prefab is an asset
// the content list names; the map camera (the main camera with its Cinemachine brain, the virtual
// camera that follows the camera target inside the map's bounds, the cinematic camera) and the touch
// input controller. The character's idle behaviour is its PlayMaker graph.
// BuildMapUI completes the map's interface prefabs that UIManager holds (the HUD's lives panel, badges
// and notices, and its top, bottom and notices parts under their animators, which show or hide them; the
// quest panel's reward slots, flying star, its path and animator states; the quest row's button tween) as
// the prefabs hold them;
// the HUD's part shows only when it runs before the map HUD first opens (the game scene's set-up).
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using EvtaTix.Playmaker.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using static ContentParts;

public static class MapSceneContent
{
    private const string CharacterPrefabPath = "Characters/Joy";

    public static void Build()
    {
        if (SingletonGameObject<UIManager>.Exists) BuildMapUI(UIManager.Instance);
        if (Resources.Load<GameObject>(CharacterPrefabPath) == null)
            Resources.Register(CharacterPrefabPath, Engine.BuildAsset(BuildCharacter));

        var bounds = new GameObject("CameraBounds").AddComponent<BoxCollider>();
        bounds.size = new Vector3(40f, 24f, 1f);

        // The map camera: the main camera follows the live virtual camera.
        var cameraTarget = new GameObject("CameraTarget");
        var mainCamera = new GameObject("MapCamera") { tag = "MainCamera" };
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CinemachineBrain>();
        var virtualCamera = new GameObject("MapVirtualCamera").AddComponent<CinemachineVirtualCamera>();
        virtualCamera.transform.position = new Vector3(0f, 0f, -10f);
        virtualCamera.m_Follow = cameraTarget.transform;
        virtualCamera.gameObject.AddComponent<CinemachineFramingTransposer>();
        var confiner = virtualCamera.gameObject.AddComponent<CinemachineConfiner>();
        confiner.m_BoundingVolume = bounds;
        var mapCamera = mainCamera.AddComponent<MapCamera>();
        mapCamera.virtualCamera = virtualCamera;
        mapCamera.cameraTarget = cameraTarget;
        mapCamera.cameraBoundsCollider = bounds;
        mapCamera.vCamConfiner = confiner;
        mapCamera.sectrLoader = mainCamera.AddComponent<SECTR_RegionLoader>();
        mapCamera.falloffCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        // The cinematic camera frames a target group during quest sequences; it waits switched off.
        var cinematic = new GameObject("MapCinematicCamera");
        var cinematicCamera = cinematic.AddComponent<CinemachineVirtualCamera>();
        cinematicCamera.m_Priority = 20;
        var cameraGroup = new GameObject("CameraGroup").AddComponent<CinemachineTargetGroup>();
        cinematicCamera.m_Follow = cameraGroup.transform;
        cinematic.AddComponent<CinemachineFramingTransposer>();
        var mapCinematicCamera = cinematic.AddComponent<MapCinematicCamera>();
        Set(mapCinematicCamera, "_virtualCamera", cinematicCamera);
        Set(mapCinematicCamera, "_targetGroup", cameraGroup);
        cameraGroup.gameObject.SetActive(false);
        cinematic.SetActive(false);

        // The touch input's object holds Lean Touch, which reads the fingers only while the map's input is on.
        var inputObject = new GameObject("Map2DInputController");
        inputObject.AddComponent<Lean.Touch.LeanTouch>();
        var input = inputObject.AddComponent<Map2DInputController>();
        Set(input, "_mapCamera", mapCamera);
        Set(input, "_collisionMask", (LayerMask)(-1));

        // The geometry: characters are placed on the waypoints and walk over the navigation map.
        var geometry = new GameObject("MapGeometryManager").AddComponent<MapGeometryManager>();
        Transform root = geometry.transform;
        var waypoints = Child(root, "Waypoints", Vector2.zero).AddComponent<WaypointManager>();
        Child(waypoints.transform, "Waypoint_1", new Vector2(0f, -1f));
        Child(waypoints.transform, "Waypoint_2", new Vector2(3f, -1f));
        var polyNav = Child(root, "PolyNav", Vector2.zero).AddComponent<PolyNav2D>();
        var isoMap = Child(root, "IsoMap", Vector2.zero).AddComponent<IsoMapController>();
        Child(isoMap.transform, "Sector_1", Vector2.zero).AddComponent<SECTR_Chunk>();
        var overlay = Child(root, "MapOverlay", Vector2.zero).AddComponent<MapBackgroundOverlay>();
        GameObject region1 = Child(overlay.transform, "Region_1_Cover", Vector2.zero);
        GameObject region2 = Child(overlay.transform, "Region_2_Cover", new Vector2(14f, 0f));
        region1.AddComponent<SpriteRenderer>().sprite = Art("Region_Cover");
        region2.AddComponent<SpriteRenderer>().sprite = Art("Region_Cover");
        Set(overlay, "_regionOverlays", new[] { region1, region2 });

        var bench = Prop(root, "Bench", new Vector2(-4f, 1f), new Vector2(2f, 1f)).AddComponent<InteractiveProp>();
        bench.characters = new[] { Characters.Joy };
        bench.characterLocator = Child(bench.transform, "CharacterLocator", new Vector2(0f, -0.5f)).transform;
        bench.characterTrigger = "sit";
        geometry.interactiveProps.Add(bench);
        Prop(root, "Tree", new Vector2(4f, 2f), new Vector2(1.5f, 2.5f));

        var fountain = Child(root, "Fountain", new Vector2(0f, 2.5f)).AddComponent<CustomPropGroup>();
        Set(fountain, "_propName", "Fountain");
        fountain.propConfigurations = new PropData[3];
        for (int i = 0; i < fountain.propConfigurations.Length; i++)
        {
            Prop(fountain.transform, "Fountain_" + i, Vector2.zero, new Vector2(2f, 2f));
            fountain.propConfigurations[i] = new PropData { State = PropConfigState.Enabled, Sprite = Art("Fountain_" + i + "_Icon"), DescKey = "Prop_Fountain_" + i };
        }

        // The weeds stand on the garden until its quest is done.
        var weeds = Child(root, "Garden", new Vector2(6f, -2f)).AddComponent<ObstacleGroup>();
        Set(weeds, "_questId", "Q1_Garden");
        Prop(weeds.transform, "Weeds", Vector2.zero, new Vector2(2f, 1f));

        Set(geometry, "_mapCamera", mapCamera);
        Set(geometry, "_cinematicCamera", mapCinematicCamera);
        Set(geometry, "_cameraTarget", cameraTarget);
        Set(geometry, "_cameraGroup", cameraGroup.gameObject);
        Set(geometry, "_inputController", input);
        Set(geometry, "_isoSectrController", isoMap);
        Set(geometry, "_mapOverlay", overlay);
        Set(geometry, "_polyNav", polyNav);
        geometry.waypointManager = waypoints;

        new GameObject("CharacterManager").AddComponent<CharacterManager>();

        var controller = new GameObject("MapController").AddComponent<MapController>();
        Set(controller, "_mainCamera", camera);
        Set(controller, "_mapInputController", input);
        Set(controller, "_sectrLoader", new GameObject("SectrLoader").AddComponent<SECTR_Loader>());
        Set(controller, "_obstacleGroups", new[] { weeds });
    }

    /// <summary>The character prefab: a sprite to tap, a navigation agent, its animator and idle graph, the
    /// transforms props attach to, and its inventory of props.</summary>
    private static GameObject BuildCharacter()
    {
        var character = new GameObject("Joy");
        var body = character.AddComponent<SpriteRenderer>();
        body.sprite = Art("Joy");
        var material = new Material(Shader.Find("Character"));
        material.SetFloat("_Alpha", 1f);
        body.sharedMaterial = material;
        character.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);

        var controller = new RuntimeAnimatorController("Joy");
        controller.AddState("Locomotion", 1f, null, true, "Locomotion");
        controller.AddState("reset", 0f, "Locomotion");
        controller.defaultState = "Locomotion";
        var animator = character.AddComponent<Animator>();
        animator.runtimeAnimatorController = controller;

        GameObject pivot = Child(character.transform, "Pivot", Vector2.zero);
        GameObject animatedProp = Child(pivot.transform, "AnimatedProp", Vector2.zero);
        animatedProp.SetActive(false);
        var wateringCan = Engine.BuildAsset(() => new GameObject("WateringCan"));
        wateringCan.AddComponent<SpriteRenderer>().sprite = Art("WateringCan");
        var inventory = character.AddComponent<CharacterInventory>();
        Set(inventory, "_props", new System.Collections.Generic.List<GameObject> { wateringCan });

        PlayMakerFSM idle = Graph(character, "Idle Behavior");
        idle.AddVariable(new FsmString("animationTrigger"));
        idle.AddState("Idle");
        idle.AddState("Chat", new OpenCharacterChatBubblePopup { locString = "Chat_Joy_Tap", autoDestroyDelay = 2f });
        idle.AddState("To Prop");
        idle.AddState("At Prop");
        idle.AddState("Reset", new RemoveCharacterProp { character = new FsmGameObject { Value = character } });
        idle.AddTransition("Idle", "TAP", "Chat");
        idle.AddTransition("At Prop", "TAP", "Chat");
        idle.AddTransition("Chat", "FINISHED", "Idle");
        foreach (string state in new[] { "Idle", "Chat", "At Prop" }) idle.AddTransition(state, "Prop Select", "To Prop");
        idle.AddTransition("To Prop", "Prop Start", "At Prop");
        idle.AddGlobalTransition("RESET", "Reset");
        idle.AddTransition("Reset", "FINISHED", "Idle");

        var mover = character.AddComponent<CharacterMover>();
        mover.animator = animator;
        mover.navAgent = character.AddComponent<PolyNavAgent>();
        mover.chatBubbleAnchor = Child(character.transform, "ChatBubbleAnchor", new Vector2(0f, 1.5f)).transform;
        mover.propTransform = Child(pivot.transform, "PropHand", new Vector2(0.4f, 0f)).transform;
        mover.altPropTransform = Child(pivot.transform, "AltPropHand", new Vector2(-0.4f, 0f)).transform;
        mover.pivot = pivot.transform;
        mover.idleBehaviorFSM = idle;
        mover.animatedProp = animatedProp.AddComponent<AnimatedCharacterProp>();
        Set(mover, "_inventory", inventory);
        Set(mover, "_renderers", new System.Collections.Generic.List<Renderer> { body });
        return character;
    }

    /// <summary>Completes the map's interface prefabs; a prefab already complete is left as it is.</summary>
    public static void BuildMapUI(UIManager ui)
    {
        Engine.BuildAsset(() =>
        {
            var hud = ((GameObject)Get(ui, "_mapHUDPrefab")).GetComponent<MapHUD>();
            Transform lives = ((Button)Get(hud, "_livesButton")).transform;
            if (lives.GetComponent<MapLivesPanel>() == null) PrefabBuilder.Fill(lives.gameObject.AddComponent<MapLivesPanel>(), 1);
            if (((Animator)Get(hud, "_topHUDAnimator")).runtimeAnimatorController == null)
            {
                HudPart(hud, "_topHUDAnimator", "_topLeftHUDGroup", "_topRightHUDGroup");
                HudGroup(hud, "_topLeftHUDGroup", "_livesButton", "_energyAmount", "_currencyButton", "_hardCurrencyAmount");
                HudGroup(hud, "_topRightHUDGroup", "_starsButton", "_settingsButton");
                HudPart(hud, "_bottomHUDAnimator", "_questButton", "_playButton", "_playButtonImage", "_levelNumberText");
                HudPart(hud, "_noticesAnimator", "_noticesController");
            }
            Badge((Tween.TweenController)Get(hud, "_newQuestTweener"), "NewQuestBadge");
            Badge((Tween.TweenController)Get(hud, "_newBonusTweener"), "NewBonusBadge");
            var notices = (NoticesController)Get(hud, "_noticesController");
            if (((Notice[])Get(notices, "_notices")).Length == 0)
            {
                var list = new List<Notice>();
                foreach (System.Type type in new[] { typeof(NewMailNotice), typeof(InviteFriendsNotice), typeof(EndOFContentNotice), typeof(DailySpinNotice) })
                {
                    var notice = (Notice)PrefabBuilder.Build(type, type.Name, notices.transform);
                    Object.DestroyImmediate(notice.transform.Find("RootTransform").gameObject);
                    Object.DestroyImmediate(notice.transform.Find("CanvasGroup").gameObject);
                    Set(notice, "_rootTransform", notice.transform);
                    Set(notice, "_canvasGroup", notice.gameObject.AddComponent<CanvasGroup>());
                    // Each notice's button is named after its notice, so that a click reaches the one meant.
                    Transform button = notice.transform.Find("Button");
                    if (button != null) button.name = type.Name + "Button";
                    notice.gameObject.SetActive(false);
                    list.Add(notice);
                }
                Set(notices, "_notices", list.ToArray());
                Set(notices, "_fadeDuration", 0.25f);
                Set(notices, "_noticeHoldersLeft", Holders(notices.transform, "Left"));
                Set(notices, "_noticeHoldersRight", Holders(notices.transform, "Right"));
            }

            var questPanel = (QuestPanelPopupController)((List<PopupController>)Get(ui, "_popupControllers")).First(p => p is QuestPanelPopupController);
            if (((Image[])Get(questPanel, "_bonusTipImages")).Length == 0)
            {
                Transform tips = ((GameObject)Get(questPanel, "_bonusLayoutRoot")).transform;
                Set(questPanel, "_bonusTipImages", Enumerable.Range(1, 3).Select(i => UIChild(tips, "BonusTip" + i).AddComponent<Image>()).ToArray());
                Set(questPanel, "_bonusTipCountTexts", Enumerable.Range(1, 3).Select(i => UIChild(tips, "BonusTipCount" + i).AddComponent<TMPro.TextMeshProUGUI>()).ToArray());
                // The star that flies along the panel's path from its counter to the quest it is spent on, then goes; the
                // quest's button answers as it lands.
                var star = ((GameObject)Get(questPanel, "_starPrefab")).AddComponent<Tween.TweenController>();
                Set(star, "_tweenStates", new[] { LevelEndContent.State("Fly", false, true,
                    LevelEndContent.Tween(Tween.TweenStateData.TweenTypeEnum.Scale, 0.5f, true), LevelEndContent.Tween(Tween.TweenStateData.TweenTypeEnum.Move, 0.5f, false)) });
                LevelEndContent.Path((LeanTweenPath)Get(questPanel, "_starPath"), new Vector3(0f, -300f, 0f), new Vector3(-300f, 200f, 0f));
                var item = ((List<ComponentController>)Get(ui, "_componentControllers")).OfType<QuestPanelItemComponent>().First();
                Set(Get(item, "_buttonTween"), "_tweenStates", new[] { LevelEndContent.State("Press", false, false,
                    LevelEndContent.Tween(Tween.TweenStateData.TweenTypeEnum.Scale, 0.2f, false, Vector3.one)) });
                // Its animator tells the panel of the states it enters (the panel starts its transitions at Idle).
                var animator = (Animator)Get(questPanel, "_animator");
                foreach (AnimatorState state in animator.runtimeAnimatorController.states.Where(st => !st.behaviours.OfType<UIStateBehaviour>().Any()))
                {
                    var behaviour = ScriptableObject.CreateInstance<UIStateBehaviour>();
                    behaviour.stringValue = state.name;
                    state.behaviours.Add(behaviour);
                }
            }
            return hud;
        });
    }

    /// <summary>A part of the HUD under its animator, whose flag active drives its states: Shown, and Hidden, whose
    /// clip hides the part and lets no tap reach it.</summary>
    private static void HudPart(MapHUD hud, string animatorField, params string[] fields)
    {
        var animator = (Animator)Get(hud, animatorField);
        HudGroup(hud, animatorField, fields);
        animator.gameObject.AddComponent<CanvasGroup>();
        var states = new RuntimeAnimatorController("MapHUDPart");
        states.AddParameter("active", AnimatorControllerParameterType.Bool).defaultBool = true;
        foreach (bool shown in new[] { true, false })
        {
            AnimatorState state = states.AddState(shown ? "Shown" : "Hidden", 0.25f, null, true);
            state.transitions.Add(new AnimatorTransition { parameter = "active", value = !shown, destination = shown ? "Hidden" : "Shown" });
            foreach (string property in new[] { "alpha", "interactable", "blocksRaycasts" })
                state.values.Add(new AnimatedValue { type = typeof(CanvasGroup), propertyName = property, value = shown ? 1f : 0f });
        }
        animator.runtimeAnimatorController = states;
    }

    /// <summary>Puts the HUD's elements held in those fields under the object held in the group's field.</summary>
    private static void HudGroup(MapHUD hud, string groupField, params string[] fields)
    {
        object group = Get(hud, groupField);
        Transform parent = group is GameObject g ? g.transform : ((Component)group).transform;
        foreach (string field in fields)
        {
            object element = Get(hud, field);
            (element is GameObject e ? e.transform : ((Component)element).transform).SetParent(parent, false);
        }
    }

    /// <summary>A HUD badge: Enter shows it and holds until Exit hides it.</summary>
    private static void Badge(Tween.TweenController tweener, string name)
    {
        if (((Tween.TweenState[])Get(tweener, "_tweenStates")).Length > 0) return;
        GameObject badge = UIChild(tweener.transform, name);
        badge.AddComponent<Image>();
        badge.SetActive(false);
        Set(tweener, "_tweenStates", new[]
        {
            new Tween.TweenState { Name = "Enter", ToggleObjects = new[] { badge }, StateFX = new ParticleSystem[0], ToggleImages = new Image[0], TweenData = new Tween.TweenStateData[0] },
            new Tween.TweenState { Name = "Exit", ToggleObjects = new GameObject[0], StateFX = new ParticleSystem[0], ToggleImages = new Image[0], TweenData = new Tween.TweenStateData[0], StopOnComplete = true }
        });
        // The HUD's own badges outlive a KillTweensEvent, which is meant for the coins and stars that fly.
        Set(tweener, "_doNotKill", true);
    }

    private static RectTransform[] Holders(Transform notices, string side)
    {
        return Enumerable.Range(1, 2).Select(i => (RectTransform)UIChild(notices, "NoticeHolder" + side + i).transform).ToArray();
    }

    private static GameObject UIChild(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.layer = parent.gameObject.layer;
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A prop as the map draws it: a sprite with a 2D collider of its size.</summary>
    private static GameObject Prop(Transform parent, string name, Vector2 localPosition, Vector2 size)
    {
        GameObject prop = Child(parent, name, localPosition);
        prop.AddComponent<SpriteRenderer>().sprite = Art(name);
        prop.AddComponent<BoxCollider2D>().size = size;
        return prop;
    }
}
