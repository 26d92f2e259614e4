// Stand-in for UnityEngine.Transform: the hierarchy and positions. A local position is relative to the
// parent's position and scale; rotations are kept as values and do not turn children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public bool hasChanged { get; set; }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; hasChanged = true; } }
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale;
                Vector3 d = value - _parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; hasChanged = true; } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; hasChanged = true; } }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else if (go.sceneData != null) go.sceneData.roots.Remove(go);
            _parent = p;
            if (p != null)
            {
                p.children.Add(this);
                if (go.sceneData != p.gameObject.sceneData) go.MoveToScene(p.gameObject.sceneData);
            }
            else
            {
                if (go.sceneData == null || !go.sceneData.loaded) go.MoveToScene(Engine.SceneForNewObjects);
                if (go.sceneData != null && !go.sceneData.roots.Contains(go)) go.sceneData.roots.Add(go);
            }
            // Only the world position and scale are carried over, and localRotation is left as it
            // was; Unity's worldPositionStays also keeps the world rotation by changing the local
            // one.
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive && go.IsLive) Engine.PropagateActive(go, nowActive);
        }
        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) { position = pos; rotation = rot; }

        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root object always answers 0 here, and SetSiblingIndex below leaves it where it is; in
        /// Unity both work on the object's place among its scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// Adds the offset in world space, while Unity's Translate without a Space argument moves
        /// along the object's own axes (Space.Self), so the two agree only while the world rotation
        /// is the identity.
        /// </summary>
        public void Translate(Vector3 translation) { position += translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p) { return _parent == null && this == null ? p : position + Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        /// <summary>
        /// Applies only the lossy scale; Unity's TransformVector, and likewise its
        /// InverseTransformPoint, also take the world rotation into account.
        /// </summary>
        public Vector3 TransformVector(Vector3 v) { return Vector3.Scale(lossyScale, v); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>A UI component's RectTransform takes this Transform's place, parent, children and values.</summary>
        internal void HandOverTo(RectTransform rt)
        {
            rt._parent = _parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = rt;
            foreach (Transform c in children) c._parent = rt;
            rt.children.AddRange(children);
            children.Clear();
            rt._localPosition = _localPosition;
            rt._localRotation = _localRotation;
            rt._localScale = _localScale;
            destroyed = true;
        }

        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (Transform c in children.ToArray())
                foreach (Transform d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
    }
}
