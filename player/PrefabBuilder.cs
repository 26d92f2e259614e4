// Builds what Unity keeps as prefab assets: a GameObject for a component type, its serialized object
// fields filled with blank placeholders named after the field, and its buttons wired to the handler
// methods they are named after (a field _playButton or a method OnPlayButton gives a button "PlayButton"),
// or, where the code names them apart, to the handler it means; a method that the code calls back gets no button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public static class PrefabBuilder
{
    private static readonly Assembly GameAssembly = typeof(GameManager).Assembly;
    private static readonly string[] UnityMessages = { "OnEnable", "OnDisable", "OnDestroy", "OnApplicationPause", "OnApplicationQuit", "OnApplicationFocus", "OnValidate" };

    /// <summary>The handler of a Button or Toggle field (type.field) whose name differs from its handler's.</summary>
    private static readonly Dictionary<string, string> Handlers = new Dictionary<string, string>
    {
        { "MapHUD._questButton", "OnQuestPanelButton" }, { "MapHUD._livesButton", "OnLifePanelClicked" }, { "MapHUD._starsButton", "OnStarPanelClicked" },
        { "QuestPanelPopupController._claimButton", "ProgressionBundleClaimButton" }, { "ItemSelectComponent._button", "OnSelect" },
        { "NewQuestPopupController._button", "OnPopupClicked" }, { "LifeRefillPopupController._buyButton", "OnConfirmRefill" },
        { "BoosterPurchasePopupController._buyButton", "OnConfirmBoosterPurchase" }, { "OutOfMovesPopupController._confirmButton", "OnContinuePlaying" },
        { "ChatBubblePopupController._closeButton", "OnButtonPressed" }, { "FTUEDialoguePopup._fullScreenCloseBtn", "OnCancel" }
    };

    /// <summary>Methods that no button calls: a request's answers, an animation event, the quest panel's IAP test, and the chat
    /// bubble's cancel (the back button's; its close button closes it with its callback).</summary>
    private static readonly string[] NoButton = { "QuestPanelPopupController.OnProgressionBundleClaimed", "QuestPanelPopupController.OnProgressionBundleClaimFailed",
        "QuestPanelPopupController.OnClaim", "ObjectiveItemComponent.OnAnimatedOutComplete", "ChatBubblePopupController.OnCancel" };

    /// <summary>A prefab asset holding a component of the type: its scripts do not run until it is instantiated.</summary>
    public static GameObject BuildPrefab(Type componentType)
    {
        return Engine.BuildAsset(() => Build(componentType, componentType.Name, null).gameObject);
    }

    /// <summary>A live object in the scene being built, holding a component of the type.</summary>
    public static Component Build(Type componentType, string name, Transform parent)
    {
        bool ui = IsUI(componentType);
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (ui) go.layer = LayerMask.NameToLayer("UI");
        if (parent != null) go.transform.SetParent(parent, false);
        // A UI element's prefab carries the analytics that its Awake looks for.
        if (typeof(InteractableUIElement).IsAssignableFrom(componentType)) go.AddComponent<InteractableAnalytics>();
        Component c = go.AddComponent(componentType);
        Fill(c, 0);
        if (c is PopupController)
            ((Animator)typeof(PopupController).GetField("_animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).runtimeAnimatorController = PopupStates();
        return c;
    }

    /// <summary>A popup's animator controller: Init, Enter (or Enter_Left) on to Idle, Exit (or Exit_Left) back to Init; each
    /// state tells the popup of it.</summary>
    private static RuntimeAnimatorController PopupStates()
    {
        var c = new RuntimeAnimatorController("Popup");
        c.AddState("Init");
        c.AddState("Idle", 1f, null, true);
        foreach (string enter in new[] { "Enter", "Enter_Left" }) c.AddState(enter, 0.25f, "Idle");
        foreach (string exit in new[] { "Exit", "Exit_Left" }) c.AddState(exit, 0.25f, "Init");
        TellOwner(c);
        return c;
    }

    /// <summary>Each state of the controller tells the popup or component that owns the animator when it is entered and left.</summary>
    public static void TellOwner(RuntimeAnimatorController c)
    {
        foreach (AnimatorState state in c.states.Where(s => !s.behaviours.OfType<UIStateBehaviour>().Any()))
        {
            var behaviour = ScriptableObject.CreateInstance<UIStateBehaviour>();
            behaviour.stringValue = state.name;
            state.behaviours.Add(behaviour);
        }
    }

    private static bool IsUI(Type t)
    {
        return typeof(Graphic).IsAssignableFrom(t) || typeof(Selectable).IsAssignableFrom(t) || t.Name.EndsWith("Controller") || t.Name.EndsWith("Component")
            || t.Name.EndsWith("Popup") || t.Name.EndsWith("HUD") || t.Name.EndsWith("Notice") || t.Name.EndsWith("Widget");
    }

    public static string Pretty(string fieldName)
    {
        string n = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName.TrimStart('_');
        return n.Length == 0 ? fieldName : char.ToUpperInvariant(n[0]) + n.Substring(1);
    }

    private static string Stem(string name)
    {
        string n = name.ToLowerInvariant().Replace("_", "");
        if (n.StartsWith("on")) n = n.Substring(2);
        foreach (string s in new[] { "button", "btn", "toggle", "pressed", "clicked" }) n = n.Replace(s, "");
        return n;
    }

    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    yield return f;
    }

    /// <summary>Fills a game component's empty serialized fields as a prefab would, then wires its buttons.</summary>
    public static void Fill(Component c, int depth)
    {
        if (c.GetType().Assembly != GameAssembly) return;
        var buttons = new Dictionary<string, Selectable>();
        foreach (FieldInfo f in SerializedFields(c.GetType()))
        {
            object value = f.GetValue(c);
            Type ft = f.FieldType;
            if (value is Object o && o) continue;
            if (value != null && !(value is Object)) continue;
            object made = Placeholder(c, f.Name, ft, depth);
            if (made != null) f.SetValue(c, made);
            GameObject madeGo = made as GameObject ?? (made as Component)?.gameObject;
            Selectable sel = madeGo == null ? null : madeGo.GetComponent<Selectable>();
            if (sel != null) buttons[Stem(Handlers.TryGetValue(f.DeclaringType.Name + "." + f.Name, out string handler) ? handler : f.Name)] = sel;
        }
        if (depth > 3 || c.gameObject.GetComponent<RectTransform>() == null && !(c is MonoBehaviour)) return;
        var handlers = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.ReturnType == typeof(void) && !m.IsSpecialName
            && !UnityMessages.Contains(m.Name) && m.DeclaringType.Assembly == GameAssembly && !m.Name.StartsWith("OnAnimation") && !m.Name.StartsWith("OnState")
            && !NoButton.Contains(c.GetType().Name + "." + m.Name) && (m.GetParameters().Length == 0 || m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(bool))).ToList();
        var wired = new HashSet<Selectable>();
        // A handler named On... gets its button, made if the prefab has no field for it; another handler only a button field named after it.
        foreach (MethodInfo m in handlers.Where(h => h.Name.StartsWith("On")).Concat(handlers.Where(h => !h.Name.StartsWith("On"))))
        {
            bool toggle = m.GetParameters().Length == 1;
            Selectable sel;
            if (!buttons.TryGetValue(Stem(m.Name), out sel))
            {
                // A popup's close or dismiss button is its cancel button.
                if (!m.Name.StartsWith("On") || m.Name == "OnCancel" && (buttons.ContainsKey("close") || buttons.ContainsKey("dismiss"))) continue;
                string n = m.Name.Substring(2);
                if (n.Length == 0 || c.transform.Find(n) != null) continue;
                var go = new GameObject(n, typeof(RectTransform));
                go.layer = c.gameObject.layer;
                go.transform.SetParent(c.transform, false);
                sel = toggle ? (Selectable)go.AddComponent<Toggle>() : go.AddComponent<Button>();
            }
            else if (wired.Contains(sel)) continue;
            if (sel is Button b && !toggle) b.onClick.AddPersistentListener(c, m.Name);
            else if (sel is Toggle t) t.onValueChanged.AddPersistentListener(c, m.Name);
            else continue;
            wired.Add(sel);
        }
        if (handlers.Any(m => m.Name == "OnCancel" && m.GetParameters().Length == 0))
            foreach (string stem in new[] { "close", "dismiss" })
                if (buttons.TryGetValue(stem, out Selectable sel) && sel is Button b && !wired.Contains(sel)) b.onClick.AddPersistentListener(c, "OnCancel");
    }

    private static object Placeholder(Component owner, string fieldName, Type ft, int depth)
    {
        string name = Pretty(fieldName);
        if (ft == typeof(string)) return "";
        if (ft == typeof(GameObject))
        {
            if (fieldName.EndsWith("Prefab"))
            {
                string stem = fieldName.TrimStart('_').Substring(0, fieldName.TrimStart('_').Length - "Prefab".Length);
                Type t = GameAssembly.GetTypes().FirstOrDefault(x => typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract
                    && string.Equals(x.Name, stem, StringComparison.OrdinalIgnoreCase));
                return t != null ? BuildPrefab(t) : Engine.BuildAsset(() => new GameObject(name));
            }
            GameObject child = Child(owner, name);
            if (name.IndexOf("Button", StringComparison.OrdinalIgnoreCase) >= 0 || name.EndsWith("Btn")) child.AddComponent<Button>();
            return child;
        }
        if (typeof(Transform).IsAssignableFrom(ft))
        {
            GameObject child = Child(owner, name);
            if (ft == typeof(RectTransform) && !(child.transform is RectTransform)) child.AddComponent<RectTransform>();
            return child.transform;
        }
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (ft.IsAbstract || ft.IsInterface) return null;
            Component same = owner.GetComponent(ft);
            if (same != null && same != owner) return same;
            if (depth > 3) return null;
            GameObject child = Child(owner, name);
            Component made = child.GetComponent(ft) ?? child.AddComponent(ft);
            Fill(made, depth + 1);
            return made;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract) return Named(ScriptableObject.CreateInstance(ft), name);
        if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Object))
            return Named((Object)Activator.CreateInstance(ft, true), name);
        if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
        if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
        if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute)) && ft.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(ft);
        return null;
    }

    private static Object Named(Object o, string name) { o.name = name; return o; }

    private static GameObject Child(Component owner, string name)
    {
        Transform existing = owner.transform.Find(name);
        if (existing != null) return existing.gameObject;
        var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.layer = owner.gameObject.layer;
        go.transform.SetParent(owner.transform, false);
        return go;
    }
}
