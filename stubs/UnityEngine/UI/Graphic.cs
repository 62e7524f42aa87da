// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text) and effects (Shadow, Outline): plain state, no drawing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour on a RectTransform; dirtyCount counts the rebuilds asked for.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public int dirtyCount { get; private set; }

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { dirtyCount++; }
        public virtual void SetMaterialDirty() { dirtyCount++; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>How much of a filled image shows, clamped to 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { var v = Mathf.Clamp01(value); if (v == m_FillAmount) return; m_FillAmount = v; SetVerticesDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;

        public virtual string text { get { return m_Text; } set { var v = value ?? ""; if (m_Text == v) return; m_Text = v; SetVerticesDirty(); } }
        public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
    }

    /// <summary>A coloured, offset copy of the graphic's mesh; changing its colour asks the graphic to rebuild.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; var g = GetComponent<Graphic>(); if (g != null) g.SetVerticesDirty(); }
        }
    }

    public class Outline : Shadow { }
}
