// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists that Invoke calls in order;
// the listeners stand for a scene's or prefab's persistent calls: Instantiate copies them, re-pointed to the clone's objects.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        [SerializeField] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        /// <summary>
        /// Clears every listener, even those standing for persistent calls, while Unity's
        /// RemoveAllListeners removes only listeners added from code.
        /// </summary>
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [SerializeField] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }

    [System.Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [SerializeField] List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in listeners.ToArray()) l(arg0, arg1); }
    }
}
