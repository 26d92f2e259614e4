// Stand-in for the Cinemachine plug-in: virtual cameras with a lens, a framing transposer that follows
// its target (a target group: the group's centre, and an orthographic size that frames it), a
// confiner that keeps the view inside a collider's bounds, and the brain that puts the live virtual
// camera (highest priority, then the latest enabled) onto its Unity camera each frame.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public static LensSettings Default { get { return new LensSettings { OrthographicSize = 10f }; } }
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        private static int _activations;
        private int _activatedAt;

        public int m_Priority = 10;
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase { return GetComponentInChildren<T>(); }

        private void OnEnable() { _activatedAt = ++_activations; }

        internal int ActivatedAt { get { return _activatedAt; } }

        /// <summary>Places this camera for the frame: the body follows, then the confiner confines.</summary>
        internal void UpdateState(float aspect)
        {
            var body = GetCinemachineComponent<CinemachineFramingTransposer>();
            if (body != null && m_Follow != null) body.Frame(this, aspect);
            var confiner = GetComponent<CinemachineConfiner>();
            if (confiner != null) confiner.Confine(this, aspect);
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        /// <summary>The share of the view that a target group fills.</summary>
        public float m_GroupFramingSize = 0.8f;
        public float m_MinimumOrthoSize = 1f;
        public float m_MaximumOrthoSize = 5000f;

        internal void Frame(CinemachineVirtualCamera vcam, float aspect)
        {
            Transform follow = vcam.m_Follow;
            var group = follow.GetComponent<CinemachineTargetGroup>();
            Vector3 target = follow.position;
            if (group != null && group.m_Targets.Any(t => t.target != null && t.weight > 0f))
            {
                Bounds b = group.BoundingBox;
                target = b.center;
                float half = Mathf.Max(b.extents.y, aspect > 0f ? b.extents.x / aspect : 0f) / m_GroupFramingSize;
                vcam.m_Lens.OrthographicSize = Mathf.Clamp(half, m_MinimumOrthoSize, m_MaximumOrthoSize);
            }
            Vector3 p = vcam.transform.position;
            vcam.transform.position = new Vector3(target.x, target.y, p.z);
        }
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        /// <summary>The box around the weighted targets, each with its radius.</summary>
        public Bounds BoundingBox
        {
            get
            {
                var live = m_Targets.Where(t => t.target != null && t.weight > 0f).ToList();
                if (live.Count == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(live[0].target.position, Vector3.one * live[0].radius * 2f);
                foreach (Target t in live) b.Encapsulate(new Bounds(t.target.position, Vector3.one * t.radius * 2f));
                return b;
            }
        }

        private void LateUpdate()
        {
            if (m_Targets.Any(t => t.target != null && t.weight > 0f)) transform.position = BoundingBox.center;
        }
    }

    public class CinemachineConfiner : MonoBehaviour
    {
        public Collider m_BoundingVolume;
        public Collider2D m_BoundingShape2D;
        public bool m_ConfineScreenEdges = true;

        private bool _displaced;

        /// <summary>Whether the last frame moved the camera to keep it inside the bounds.</summary>
        public bool CameraWasDisplaced(CinemachineVirtualCamera vcam) { return _displaced; }

        internal void Confine(CinemachineVirtualCamera vcam, float aspect)
        {
            Bounds? bounds = m_BoundingShape2D != null ? m_BoundingShape2D.bounds : m_BoundingVolume != null ? m_BoundingVolume.bounds : (Bounds?)null;
            _displaced = false;
            if (bounds == null) return;
            Bounds b = bounds.Value;
            float halfH = m_ConfineScreenEdges ? vcam.m_Lens.OrthographicSize : 0f;
            float halfW = halfH * aspect;
            Vector3 p = vcam.transform.position;
            float x = Clamp(p.x, b.min.x + halfW, b.max.x - halfW);
            float y = Clamp(p.y, b.min.y + halfH, b.max.y - halfH);
            _displaced = Mathf.Abs(x - p.x) > 1e-4f || Mathf.Abs(y - p.y) > 1e-4f;
            vcam.transform.position = new Vector3(x, y, p.z);
        }

        private static float Clamp(float v, float min, float max) { return min > max ? (min + max) / 2f : Mathf.Clamp(v, min, max); }
    }

    /// <summary>Sits on the Unity camera and shows what the live virtual camera sees.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineVirtualCamera ActiveVirtualCamera { get; private set; }

        private void LateUpdate()
        {
            Camera cam = GetComponent<Camera>();
            ActiveVirtualCamera = FindObjectsOfType<CinemachineVirtualCamera>()
                .OrderByDescending(v => v.m_Priority).ThenByDescending(v => v.ActivatedAt).FirstOrDefault();
            if (ActiveVirtualCamera == null) return;
            ActiveVirtualCamera.UpdateState(cam != null ? cam.aspect : 1f);
            transform.position = ActiveVirtualCamera.transform.position;
            if (cam != null) cam.orthographicSize = ActiveVirtualCamera.m_Lens.OrthographicSize;
        }
    }
}
