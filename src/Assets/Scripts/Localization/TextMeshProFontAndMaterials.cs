using TMPro;
using UnityEngine;

/// <summary>A language's TextMesh Pro font with its material presets (matched by the suffix after '_').</summary>
[System.Serializable]
public struct TextMeshProFontAndMaterials
{
    public TMP_FontAsset TMProFont;
    public Material[] Materials;
}
