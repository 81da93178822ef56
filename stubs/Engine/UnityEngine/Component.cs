// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (coroutines, Invoke) on the simulated frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken, _started, _enableNotified;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go.transform; } }
        public override string name { get { return _go != null ? _go.name : base.name; } set { if (_go != null) _go.name = value; else base.name = value; } }
        public string tag { get { return _go.tag; } set { _go.tag = value; } }
        public bool CompareTag(string t) { return _go.CompareTag(t); }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _go.GetComponent(type); }
        public Component GetComponent(string type) { return _go.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return _go.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _go.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { _go.GetComponents(results); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _go.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _go.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _go.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { _go.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _go.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _go.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _go.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _go.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_go != null && _awoken && _go.activeInHierarchy)
                {
                    if (value && !_enableNotified) { _enableNotified = true; Runtime.CallMessage(this, "OnEnable"); }
                    else if (!value && _enableNotified) { _enableNotified = false; Runtime.CallMessage(this, "OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts false here; Unity's default is true.
        /// </summary>
        public bool useGUILayout { get; set; }
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_go == null || !_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Runtime.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Runtime.FindMessage(GetType(), methodName);
            var e = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            var c = StartCoroutine(e);
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.root == routine); }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var c = Runtime.StartCoroutine(this, InvokeRoutine(methodName, time, repeatRate), false);
            c.invokeName = methodName;
        }
        IEnumerator InvokeRoutine(string methodName, float time, float repeatRate)
        {
            if (time > 0) yield return new WaitForSeconds(time); else yield return null;
            do
            {
                Runtime.CallMessage(this, methodName);
                if (repeatRate < 0) yield break;
                yield return new WaitForSeconds(repeatRate);
            } while (true);
        }
        public void CancelInvoke() { Runtime.StopCoroutines(this, c => c.invokeName != null); }
        public void CancelInvoke(string methodName) { Runtime.StopCoroutines(this, c => c.invokeName == methodName); }
        public bool IsInvoking(string methodName) { return Runtime.HasCoroutine(this, c => c.invokeName == methodName); }
        public bool IsInvoking() { return Runtime.HasCoroutine(this, c => c.invokeName != null); }
    }
}
