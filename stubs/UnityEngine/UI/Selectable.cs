// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Slider): interactable state, selection through the EventSystem, onClick and onValueChanged events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;

        /// <summary>Whether this element is the EventSystem's selected object (kept by OnSelect/OnDeselect).</summary>
        public bool hasSelection { get; private set; }

        /// <summary>Turning it off while selected clears the EventSystem's selection, as Unity does.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && !es.alreadySelecting && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        public virtual bool IsInteractable() { return m_Interactable; }

        /// <summary>Makes this the EventSystem's selected object (nothing happens without an EventSystem, as in Unity).</summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
    }

    public class Button : Selectable, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A click: onClick's listeners run only when the button is active, enabled and interactable. Returns whether they ran.</summary>
        public bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            m_OnClick.Invoke();
            return true;
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }

        /// <summary>The value, clamped to minValue..maxValue; a change fires onValueChanged.</summary>
        public virtual float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
