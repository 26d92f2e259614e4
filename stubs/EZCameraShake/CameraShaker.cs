// Stand-in for the EZ Camera Shake plug-in (EZCameraShake.CameraShaker, CameraShakeInstance): each
// frame the shaker moves and turns its object by the sum of its shakes (noise scaled by magnitude,
// sped by roughness, faded in and out in game time), taking back the last frame's offset first.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;
        public bool DeleteOnInactive = true;

        private float _fade, _fadeInDuration, _fadeOutDuration, _tick;
        private bool _sustain = true;

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime)
        {
            Magnitude = magnitude;
            Roughness = roughness;
            _fadeInDuration = fadeInTime;
            _fade = fadeInTime > 0f ? 0f : 1f;
        }

        internal bool IsInactive { get { return !_sustain && _fade <= 0f; } }

        public void StartFadeOut(float fadeOutTime)
        {
            if (fadeOutTime <= 0f) _fade = 0f;
            _fadeOutDuration = fadeOutTime;
            _sustain = false;
        }

        internal Vector3 UpdateShake(float dt)
        {
            if (_sustain) _fade = _fadeInDuration > 0f ? Mathf.Min(1f, _fade + dt / _fadeInDuration) : 1f;
            else _fade = _fadeOutDuration > 0f ? Mathf.Max(0f, _fade - dt / _fadeOutDuration) : 0f;
            _tick += dt * Roughness;
            return new Vector3(Mathf.PerlinNoise(_tick, 0f) - 0.5f, Mathf.PerlinNoise(0f, _tick) - 0.5f,
                Mathf.PerlinNoise(_tick, _tick) - 0.5f) * Magnitude * _fade;
        }
    }

    public class CameraShaker : MonoBehaviour
    {
        public static CameraShaker Instance;

        public Vector3 DefaultPosInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 DefaultRotInfluence = new Vector3(1f, 1f, 1f);

        private readonly List<CameraShakeInstance> _shakes = new List<CameraShakeInstance>();
        private Vector3 _lastPosition, _lastRotation;

        private void Awake() { Instance = this; }

        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime)
        {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime)
            {
                PositionInfluence = DefaultPosInfluence,
                RotationInfluence = DefaultRotInfluence
            };
            _shakes.Add(shake);
            return shake;
        }

        private void Update()
        {
            Vector3 position = Vector3.zero, rotation = Vector3.zero;
            foreach (CameraShakeInstance shake in _shakes.ToArray())
            {
                if (shake.IsInactive)
                {
                    if (shake.DeleteOnInactive) _shakes.Remove(shake);
                    continue;
                }
                Vector3 amount = shake.UpdateShake(Time.deltaTime);
                position += Vector3.Scale(amount, shake.PositionInfluence);
                rotation += Vector3.Scale(amount, shake.RotationInfluence);
            }
            // Adds only the change in offset since the last frame, so movement made elsewhere on
            // the object is kept. The plug-in instead sets localPosition and localEulerAngles to
            // the shake sum plus its rest offsets each frame.
            transform.localPosition += position - _lastPosition;
            transform.localEulerAngles += rotation - _lastRotation;
            _lastPosition = position;
            _lastRotation = rotation;
        }
    }
}
