// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem that keeps and changes the selected object (sending OnSelect/OnDeselect), EventTrigger, event data and handler interfaces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the messages as overridable virtuals.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public enum EventTriggerType { Select = 9, Deselect = 10 }

    /// <summary>Calls the callbacks of its entries for the events its object receives (the stand-in sends Select and Deselect).</summary>
    public class EventTrigger : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [System.Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [System.Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
        void Execute(EventTriggerType id, BaseEventData eventData) { foreach (var e in triggers) if (e.eventID == id) e.callback.Invoke(eventData); }
    }

    /// <summary>What a handler receives: the EventSystem that sent it.</summary>
    public class BaseEventData
    {
        public readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    /// <summary>Keeps the selected UI object; the most recently enabled one still in the scene is <c>current</c>.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        public bool sendNavigationEvents = true;
        public bool alreadySelecting { get; private set; }

        public static EventSystem current
        {
            get { systems.RemoveAll(s => !s || !Host.AllObjects().Contains(s.gameObject)); return systems.Count > 0 ? systems[systems.Count - 1] : null; }
            set { if (value == null) return; systems.Remove(value); systems.Add(value); }
        }

        public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }

        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>Deselects the old object (IDeselectHandler on its components), then selects the new one (ISelectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == this.selected) return;
                var old = this.selected;
                if (old) foreach (var h in old.GetComponents<IDeselectHandler>()) if (Live(h)) h.OnDeselect(pointer);
                this.selected = selected;
                if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) if (Live(h)) h.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }

        static bool Live(object handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }

        /// <summary>Sends a submit to the selected object's ISubmitHandler components, as the input module does on the Submit button (not while sendNavigationEvents is off).</summary>
        public void Submit() { var go = currentSelectedGameObject; if (go && sendNavigationEvents) foreach (var h in go.GetComponents<ISubmitHandler>()) if (Live(h)) h.OnSubmit(new BaseEventData(this)); }
        /// <summary>Sends a cancel to the selected object's ICancelHandler components, as the input module does on the Cancel button (not while sendNavigationEvents is off).</summary>
    }
}
