// The stand-in engine's player loop: scenes that the player registers, the lifecycle messages in
// Unity's order, the frame (Update, coroutines, LateUpdate, OnGUI, end of frame, destroys), Invoke, and the
// application's pause and quit. The player and the tests drive it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each Step ticks pending operations before any Start, and it runs due Invokes between Update
    /// and the coroutine pass. No FixedUpdate message is ever sent, and scene builders run
    /// synchronously inside LoadSceneNow.
    /// </summary>
    internal sealed class SceneData
    {
        private static int _nextHandle = 1;
        public readonly int handle = _nextHandle++;
        public string name;
        public int buildIndex = -1;
        public bool loaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public static class Engine
    {
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<string> _sceneOrder = new List<string>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        internal static SceneData activeScene;
        private static SceneData _buildingScene;
        private static bool _buildingAssets;
        internal static bool Loading;

        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        internal static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        private static readonly Dictionary<string, MethodInfo> _methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Set by Application.Quit; the player stops running frames.</summary>
        public static bool QuitRequested { get; internal set; }
        public static bool Paused { get; private set; }

        private class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        /// <summary>Registers what a scene holds: the action builds its objects when it loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!_sceneBuilders.ContainsKey(name)) _sceneOrder.Add(name);
            _sceneBuilders[name] = build;
        }
        internal static bool HasScene(string name) { return _sceneBuilders.ContainsKey(name); }

        /// <summary>Builds objects that belong to no scene (prefab assets): their scripts never run.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            bool was = _buildingAssets;
            _buildingAssets = true;
            try { return build(); } finally { _buildingAssets = was; }
        }

        internal static SceneData SceneForNewObjects
        {
            get
            {
                if (_buildingAssets) return null;
                if (_buildingScene != null) return _buildingScene;
                if (activeScene == null || !activeScene.loaded)
                {
                    activeScene = new SceneData { name = "Untitled", loaded = true };
                    scenes.Add(activeScene);
                }
                return activeScene;
            }
        }

        /// <summary>Destroys every object and scene and resets the clocks: a new run of the player.</summary>
        public static void Reset()
        {
            foreach (SceneData s in scenes.Concat(new[] { DontDestroyScene }).ToList())
                foreach (GameObject go in s.roots.ToList()) DestroyNow(go);
            scenes.Clear();
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            activeScene = null;
            _behaviours.Clear();
            _destroyQueue.Clear();
            _invokes.Clear();
            pendingOperations.Clear();
            Coroutines.all.Clear();
            Time.ResetClock();
            Input.Reset();
            Screen.Reset();
            QuitRequested = false;
            Paused = false;
            RunReset?.Invoke();
        }

        /// <summary>Raised at the end of Reset: the services' stand-ins drop what a run of the app holds in memory.</summary>
        internal static event Action RunReset;

        // ---- scenes ----
        internal static SceneData LoadSceneNow(string name, LoadSceneMode mode)
        {
            Action build;
            if (!_sceneBuilders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in scenes.ToList()) UnloadSceneNow(s);
            var scene = new SceneData { name = name, buildIndex = _sceneOrder.IndexOf(name) };
            scenes.Add(scene);
            SceneData previous = _buildingScene;
            bool wasLoading = Loading;
            _buildingScene = scene;
            Loading = true;
            try { build(); }
            finally { _buildingScene = previous; Loading = wasLoading; }
            scene.loaded = true;
            if (mode == LoadSceneMode.Single || activeScene == null || !activeScene.loaded) activeScene = scene;
            foreach (GameObject root in scene.roots.ToList()) WakeTree(root);
            SceneManager.RaiseLoaded(new Scene(scene), mode);
            return scene;
        }

        internal static void UnloadSceneNow(SceneData scene)
        {
            if (scene == null || !scenes.Contains(scene)) return;
            foreach (GameObject go in scene.roots.ToList()) DestroyNow(go);
            scene.loaded = false;
            scenes.Remove(scene);
            if (activeScene == scene) activeScene = scenes.FirstOrDefault(s => s.loaded);
            SceneManager.RaiseUnloaded(new Scene(scene));
        }

        internal static IEnumerable<SceneData> LoadedScenes { get { return scenes.Where(s => s.loaded).Concat(new[] { DontDestroyScene }); } }
        internal static IEnumerable<GameObject> LiveRoots() { return LoadedScenes.SelectMany(s => s.roots).ToList(); }
        internal static IEnumerable<GameObject> LiveObjects(bool includeInactive)
        {
            return LiveRoots().SelectMany(r => r.transform.SelfAndDescendants(includeInactive)).Select(t => t.gameObject);
        }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            var all = LiveObjects(includeInactive).ToList();
            if (typeof(GameObject).IsAssignableFrom(type)) return all.Cast<Object>();
            return all.SelectMany(g => g.components).Where(c => c && type.IsInstanceOfType(c)
                && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled)).Cast<Object>();
        }

        // ---- lifecycle ----
        internal static object CreateInstance(Type t) { return Activator.CreateInstance(t, true); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo m;
            if (_methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            _methodCache[key] = m;
            return m;
        }

        internal static object Call(Object c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            int n = m.GetParameters().Length;
            if (n > args.Length) return null;
            try
            {
                object result = m.Invoke(c, n == 0 ? null : args.Take(n).ToArray());
                // Any message method that returns IEnumerator is started as a coroutine here,
                // Update included, whereas Unity rejects an Update coroutine with an error.
                if (result is IEnumerator && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)result);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void CallMessage(Component c, string method, object value)
        {
            if (value == null) Call(c, method); else Call(c, method, value);
        }

        internal static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                _behaviours.Add(b);
                Call(b, "Awake");
            }
            if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void WakeTree(GameObject go)
        {
            if (!go.IsLive || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        internal static void Enable(Behaviour b) { b.onEnabled = true; Call(b, "OnEnable"); }
        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Call(b, "OnDisable");
        }

        internal static void PropagateActive(GameObject go, bool active)
        {
            if (active) { WakeTree(go); return; }
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
        }

        // ---- destroying ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Disable(b);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                Transform p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform);
                foreach (GameObject g in all) g.OnDestroyNow();
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is Behaviour b) Disable(b);
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.OnDestroyNow();
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken) Call(b, "OnDestroy");
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); CancelInvoke(mb, null); }
            c.OnDestroyNow();
            if (b != null) _behaviours.Remove(b);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            _invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        }

        // ---- the frame ----
        public static int Frame { get; private set; }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            Frame++;
            Time.Advance();
            Input.BeginFrame();

            foreach (AsyncOperation op in pendingOperations.ToList())
            {
                try { op.Tick(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            var live = _behaviours.Where(b => !b.destroyed && b.onEnabled).ToList();
            foreach (Behaviour b in live)
            {
                if (!b.started && !b.destroyed && b.onEnabled) { b.started = true; Call(b, "Start"); }
            }
            var liveSet = new HashSet<Behaviour>(live);
            foreach (Behaviour b in live.Concat(_behaviours.Where(x => x.started && !liveSet.Contains(x))).ToList())
                if (!b.destroyed && b.onEnabled && b.started) Call(b, "Update");

            foreach (InvokeEntry i in _invokes.Where(x => x.time <= Time.time).ToList())
            {
                if (i.repeat >= 0) i.time += Mathf.Max(i.repeat, 0.0001f); else _invokes.Remove(i);
                if (i.target && i.target.isActiveAndEnabled) Call(i.target, i.method);
                else if (!i.target) _invokes.Remove(i);
            }

            Coroutines.Resume(false);

            foreach (Behaviour b in _behaviours.ToList())
                if (!b.destroyed && b.onEnabled && b.started) Call(b, "LateUpdate");

            // OnGUI draws the frame's immediate-mode labels anew.
            GUI.Labels.Clear();
            foreach (Behaviour b in _behaviours.ToList())
                if (!b.destroyed && b.onEnabled && b.started) Call(b, "OnGUI");

            Coroutines.Resume(true);

            foreach (var d in _destroyQueue.Where(x => x.Value <= Time.time).ToList())
            {
                _destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
        }

        /// <summary>Runs frames for that many seconds of unscaled game time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds * 60f - 0.0001f);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>Runs frames until the condition holds or the time is up; answers whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = Mathf.CeilToInt(maxSeconds * 60f);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        private static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in _behaviours.ToList())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, message, args);
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void SetPaused(bool paused)
        {
            Paused = paused;
            SendToAll("OnApplicationFocus", !paused);
            SendToAll("OnApplicationPause", paused);
        }

        /// <summary>The app quits: OnApplicationQuit for every script, then every object is destroyed.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit");
            QuitRequested = true;
        }
    }
}
