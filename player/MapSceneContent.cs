// What the map scene holds, as the scene is saved: the map controller; the geometry (waypoints, the
// navigation map, the region overlays, the props as sprites with 2D colliders at world positions, an
// obstacle group and a custom prop group); the character manager, whose character prefab is an asset
// the content list names; the map camera (the main camera with its Cinemachine brain, the virtual
// camera that follows the camera target inside the map's bounds, the cinematic camera) and the touch
// input controller. The character's idle behaviour is its PlayMaker graph.
using System.Reflection;
using Cinemachine;
using EvtaTix.Playmaker.Actions;
using HutongGames.PlayMaker;
using UnityEngine;

public static class MapSceneContent
{
    public const string CharacterPrefabPath = "Characters/Joy";

    public static void Build()
    {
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

        var input = new GameObject("Map2DInputController").AddComponent<Map2DInputController>();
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

        var rocks = Child(root, "Rocks", new Vector2(6f, -2f)).AddComponent<ObstacleGroup>();
        Set(rocks, "_questId", "Quest_Clear_Rocks");
        Prop(rocks.transform, "Rock", Vector2.zero, new Vector2(1.5f, 1f));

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
        Set(controller, "_obstacleGroups", new[] { rocks });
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
        controller.AddState("sit", 1f, null, true, "Interaction");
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

        var idle = character.AddComponent<PlayMakerFSM>();
        idle.FsmName = "Idle Behavior";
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

    private static GameObject Child(Transform parent, string name, Vector2 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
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

    private static Sprite Art(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    private static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);
    }
}
