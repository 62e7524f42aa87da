// Stand-in for Unity's Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages run by the Host).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedTo;
        public GameObject gameObject { get { return attachedTo; } }
        public Transform transform { get { return attachedTo.transform; } }
        public override string name { get { return attachedTo != null ? attachedTo.name : base.name; } set { if (attachedTo != null) attachedTo.name = value; else base.name = value; } }
        public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }
        /// <summary>
        /// Compares strings only, unlike Unity, which logs an error when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public bool CompareTag(string t) { return attachedTo.tag == t; }

        public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
        public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return attachedTo.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { attachedTo.GetComponents(results); }
        public Component[] GetComponents(Type type) { return attachedTo.GetComponents(type); }
        public T GetComponentInChildren<T>() { return attachedTo.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return attachedTo.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return attachedTo.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { attachedTo.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { attachedTo.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return attachedTo.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return attachedTo.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool enabledFlag = true;
        internal bool awoken, started, onEnableCalled;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && awoken && gameObject.activeInHierarchy)
                {
                    if (value) Host.Enable(mb); else Host.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled { get { return !destroyed && enabledFlag && attachedTo != null && attachedTo.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        /// <summary>
        /// Unlike the IEnumerator overload, this one starts the routine without checking that the
        /// object is active, while Unity refuses to start a coroutine by either overload on an
        /// inactive object.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.Root == routine); }
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke() { Host.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return Host.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

    }
}
