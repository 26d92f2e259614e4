// The Unity player's part: where the game's data lives, what each scene holds, the prefab lists that
// UIManager is given, and loading the first scene. It adds no game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GamePlayer
{
    private static readonly Assembly GameAssembly = typeof(GameManager).Assembly;

    public class Options
    {
        public int? Seed;
        public bool Offline;
        public string DataDir;
    }

    public static string RepoRoot
    {
        get
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return d.FullName;
            throw new DirectoryNotFoundException("src/Game.csproj not found above " + AppContext.BaseDirectory);
        }
    }

    /// <summary>Sets the engine up as a new run of the app: data folders, seed, network, scenes.</summary>
    public static void Setup(Options options)
    {
        Engine.Reset();
        string src = Path.Combine(RepoRoot, "src");
        Application.streamingAssetsPath = Path.Combine(src, "StreamingAssets");
        Resources.Root = Path.Combine(src, "Resources");
        Application.persistentDataPath = options.DataDir ?? Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
        if (options.Seed.HasValue) UnityEngine.Random.InitState(options.Seed.Value);
        GameSparks.StandIn.GameSparksServer.Reachable = !options.Offline;
        // A new run of the app starts with the game's process-wide state as a new process has it: a new
        // event bus, no plain-object singletons yet, Play not pressed, the app not quitting and no level's
        // stats being gathered.
        typeof(Events).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Activator.CreateInstance(typeof(Events), true));
        foreach (Type t in GameAssembly.GetTypes())
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(SingletonObject<>))
                t.BaseType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(StartupScreenController).GetField("_waitForButtonPress", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        typeof(GameManager).GetProperty("ApplicationQuitting").SetValue(null, false);
        ((System.Collections.IDictionary)typeof(AnalyticsManager).GetField("_levelParams", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        // The project's sorting layers, in their order.
        foreach (string layer in new[] { "Default", "UI", "Scrim" }) SortingLayer.GetLayerValueFromName(layer);
        RegisterScenes();
    }

    /// <summary>Starts the app as the player does: the first scene in the build settings.</summary>
    public static void Boot()
    {
        SceneManager.LoadScene("FirstScene");
    }

    private static Type GameType(string name) { return GameAssembly.GetType(name); }

    private static IEnumerable<Type> Concrete(Type baseType)
    {
        return GameAssembly.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).OrderBy(t => t.Name);
    }

    /// <summary>A root object holding a component of each named type that exists.</summary>
    internal static void Objects(params string[] typeNames) { ObjectsUnder(null, typeNames); }

    internal static void ObjectsUnder(Transform parent, params string[] typeNames)
    {
        foreach (string n in typeNames)
        {
            Type t = GameType(n);
            if (t != null) PrefabBuilder.Build(t, n, parent);
        }
    }

    private static void RegisterScenes()
    {
        Engine.RegisterScene("FirstScene", () => Objects("FirstSceneManager"));
        Engine.RegisterScene("GameManagerScene", BuildGameManagerScene);
        Engine.RegisterScene("Startup", BuildStartupScene);
        Engine.RegisterScene("MapScene", MapSceneContent.Build);
        Engine.RegisterScene("BoardScene", BoardSceneContent.Build);
    }

    private static void BuildGameManagerScene()
    {
        // The managers live under GameManager, which keeps itself across scene loads.
        Transform root = PrefabBuilder.Build(typeof(GameManager), "GameManager", null).transform;
        ObjectsUnder(root, "GameSceneManager", "GameCanvas", "ScrimController", "ScreenFader", "PoolingManager", "AudioManager",
            "LanguageManager", "DownloadManager", "StreamingAssetsManager", "GameSparksManager", "PlayerPersistenceManager",
            "PlayerClockManager", "PlayerEventManager", "SocialManager", "SDKManager", "FTUEManager");
        new GameObject("GameSparks").AddComponent<GameSparksUnity>().transform.SetParent(root);
        var ui = (UIManager)PrefabBuilder.Build(typeof(UIManager), "UIManager", root);
        SetList(ui, "_popupControllers", Concrete(typeof(PopupController)));
        SetList(ui, "_widgetControllers", Concrete(GameType("WidgetController")));
        SetList(ui, "_componentControllers", Concrete(typeof(ComponentController)));
        MapSceneContent.BuildMapUI(ui);
        FtueContent.Register(ui);
        SocialContent.Register(ui);
        LeagueContent.Register(ui);

        // The game canvas's groups are drawn in this order, each on a canvas of its own; the fader's
        // black image covers them all while it is opaque.
        GameCanvas canvas = root.GetComponentInChildren<GameCanvas>();
        int order = 0;
        foreach (string group in new[] { "_backgroundUIGroup", "_hudUIGroup", "_fullscreenPopupUIGroup", "_popupUIGroup", "_loadingUIGroup", "_cinematicUIGroup" })
        {
            var g = (UIGroup)typeof(GameCanvas).GetField(group, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(canvas);
            Canvas c = g.gameObject.AddComponent<Canvas>();
            c.overrideSorting = true;
            c.sortingOrder = order;
            order += 10;
            Stretch(g.transform);
        }
        // The scrim's canvas is drawn in the Scrim sorting layer below what the scrim lifts into it; its
        // translucent dark image and its input blocker cover the screen.
        var scrim = root.GetComponentInChildren<ScrimController>();
        Canvas scrimCanvas = scrim.gameObject.AddComponent<Canvas>();
        scrimCanvas.sortingLayerName = "Scrim";
        scrimCanvas.sortingOrder = -1;
        scrim._scrimImage.color = new Color(0f, 0f, 0f, 0.7f);
        Stretch(scrim._scrimImage.transform);
        Stretch(scrim._invisRect.AddComponent<InvisibleRect>().transform);
        ScreenFader fader = root.GetComponentInChildren<ScreenFader>();
        Canvas fade = fader.gameObject.AddComponent<Canvas>();
        fade.sortingLayerName = "Scrim";
        fade.sortingOrder = 1000;
        var black = new GameObject("Black", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
        black.transform.SetParent(fader.transform, false);
        black.color = Color.black;
        Stretch(black.transform);
    }

    /// <summary>Stretches a UI element over the whole of its parent.</summary>
    private static void Stretch(Transform t)
    {
        var r = (RectTransform)t;
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        r.sizeDelta = Vector2.zero;
        r.anchoredPosition = Vector2.zero;
    }

    private static void SetList(object owner, string field, IEnumerable<Type> types)
    {
        FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
        foreach (Type t in types) list.Add(PrefabBuilder.BuildPrefab(t).GetComponent(t));
        f.SetValue(owner, list);
    }

    private static void BuildStartupScene()
    {
        var controller = (StartupScreenController)PrefabBuilder.Build(typeof(StartupScreenController), "StartupScreen", null);
        // As the scene is saved: the title's buttons wait hidden until start-up shows them.
        controller.transform.Find("PlayButton").gameObject.SetActive(false);
        controller.transform.Find("FacebookButton").gameObject.SetActive(false);
        // The title screen is drawn above the game canvas's HUD and below its popups; its background covers the screen.
        controller.gameObject.AddComponent<Canvas>().sortingOrder = 15;
        Stretch(controller.transform);
        Stretch(controller.transform.Find("StartupScreenBackground").gameObject.AddComponent<UnityEngine.UI.Image>().transform);
        // The title's tweens: once Play shows, the background settles, then the logo grows in.
        ContentParts.Set(ContentParts.Get(controller, "_backgroundTweener"), "_tweenStates", new[] { LevelEndContent.State("Enter", false, false,
            LevelEndContent.Tween(Tween.TweenStateData.TweenTypeEnum.Scale, 0.5f, true, Vector3.one)) });
        ContentParts.Set(ContentParts.Get(controller, "_logoTweener"), "_tweenStates", new[] { LevelEndContent.State("Enter", false, false,
            LevelEndContent.Tween(Tween.TweenStateData.TweenTypeEnum.Scale, 0.5f, false, Vector3.one)) });
        StartupFsm.Build(controller);
    }
}
