// Stand-in for UnityEngine.SceneManagement: scenes are what the player registers with
// Engine.RegisterScene; loads and unloads complete on the next frame, as Unity's do.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }
        /// <summary>
        /// Two Scenes are equal when they wrap the same data object; this stub gives Scene no == or
        /// != operator, unlike Unity's Scene, which has both.
        /// </summary>
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data == null ? 0 : data.handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return Engine.scenes.Count; } }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { sceneLoaded?.Invoke(s, mode); }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.scenes.FirstOrDefault(s => s.name == name)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !Engine.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return new AsyncOperation(() => Engine.LoadSceneNow(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            return new AsyncOperation(() => Engine.UnloadSceneNow(scene.data));
        }
    }
}
