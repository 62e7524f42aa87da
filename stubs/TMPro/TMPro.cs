// Stand-in for TextMesh Pro (TMPro): text components (TMP_Text, TextMeshProUGUI, TextMeshPro) and font assets as plain state, no drawing.
using UnityEngine;
using UnityEngine.TextCore;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft, Top, TopRight,
        Left, Center, Right,
        BottomLeft, Bottom, BottomRight,
        MidlineLeft, Midline, MidlineRight
    }

    /// <summary>A TMP font: its default material and face metrics.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get { return m_text; } set { var v = value ?? ""; if (m_text == v) return; m_text = v; SetVerticesDirty(); } }

        /// <summary>The font; setting it also takes the font's material as the shared material.</summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { if (m_fontAsset == value) return; m_fontAsset = value; if (value != null) m_sharedMaterial = value.material; SetAllDirty(); }
        }
        /// <summary>The material the text draws with: the one set, else the font's.</summary>
        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial != null ? m_sharedMaterial : (m_fontAsset != null ? m_fontAsset.material : null); }
            set { if (m_sharedMaterial == value) return; m_sharedMaterial = value; SetMaterialDirty(); }
        }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { if (m_textAlignment == value) return; m_textAlignment = value; SetVerticesDirty(); } }
    }

    /// <summary>TMP text on a Canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>TMP text in the world, drawn by a mesh renderer.</summary>
    public class TextMeshPro : TMP_Text { }
}
