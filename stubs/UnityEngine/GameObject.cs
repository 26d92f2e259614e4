// Stand-in for UnityEngine.GameObject: components, activation with OnEnable/OnDisable, the scene it
// lives in, and the finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _activeSelf = true;
        internal SceneData sceneData;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = Engine.SceneForNewObjects;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AddComponent(transformType);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            if (sceneData != null) sceneData.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>In a loaded scene (not a prefab asset), so its scripts run.</summary>
        internal bool IsLive { get { return sceneData != null && sceneData.loaded && !destroyed; } }

        /// <summary>
        /// Only compares the strings, giving false for a tag that is not defined, unlike Unity,
        /// which reports such a tag as an error.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now && IsLive) Engine.PropagateActive(this, now);
        }

        internal void MoveToScene(SceneData target)
        {
            if (sceneData == target) return;
            if (sceneData != null) sceneData.roots.Remove(this);
            foreach (Transform t in transform.SelfAndDescendants()) t.gameObject.sceneData = target;
            if (target != null && transform.parent == null) target.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// This stub has no DisallowMultipleComponent check, so a second copy of such a component
        /// is added; Unity refuses it and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            }
            Component c = (Component)Engine.CreateInstance(componentType);
            c.AttachTo(this);
            if (c is RectTransform && components.Count > 0 && !(components[0] is RectTransform))
            {
                transform.HandOverTo((RectTransform)c);
                components[0] = c;
                return c;
            }
            components.Add(c);
            if (IsLive && activeInHierarchy && !Engine.Loading) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => c && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return transform.SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }

        /// <summary>
        /// The options argument is ignored, so nothing is reported when no component has the
        /// method, unlike Unity, which reports an error under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in components.ToArray()) Engine.CallMessage(c, methodName, value);
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in transform.SelfAndDescendants(false).ToArray()) t.gameObject.SendMessage(methodName, parameter, options);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Engine.LiveRoots())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.LiveObjects(false).FirstOrDefault(g => g.name == name);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// Gives null for a tag that is not defined, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.LiveObjects(false).FirstOrDefault(g => g.tag == tag); }

        internal override void OnDestroyNow()
        {
            base.OnDestroyNow();
            if (sceneData != null) sceneData.roots.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
