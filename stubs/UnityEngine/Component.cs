// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the lifecycle messages, coroutines
// and Invoke, run by the stand-in's frame loop (Engine).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Until a component is attached to a GameObject its transform is null and the GetComponent and
    /// message calls throw. MonoBehaviour here has a one-shot Invoke but no InvokeRepeating or
    /// IsInvoking, and StartCoroutine by name must be given its value argument.
    /// </summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void AttachTo(GameObject go) { _gameObject = go; }

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        /// <summary>
        /// Unlike Unity, a component that is not on a GameObject keeps its own name here.
        /// </summary>
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject != null) _gameObject.name = value; } }

        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return gameObject.GetComponentInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken, started, onEnabled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null && gameObject.IsLive && gameObject.activeInHierarchy && awoken)
                {
                    if (value) Engine.Enable(this); else Engine.Disable(this);
                }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            Coroutine c = StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, new[] { value }));
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
    }
}
