/*
 * Replaces a TextMeshProUGUI's font with LocalizationDictionary's TMP font and picks a matching
 * material. It registers in Awake and applies the font in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.TextCore;
using TMPro;
public class RuntimeLocalizeTMProFont : MonoBehaviour, IHaveTranslation
{

	public void UpdateLocalization()
	{
		if (this == null)
			return;
		if (this.gameObject == null)
			return;
		TextMeshProFontAndMaterials pair = LocalizationDictionary.I.GetTMProFont();
		if ( pair.TMProFont != null )
		{
			if (_field != null)
			{
				if (_field.font == pair.TMProFont)
					return;
				var m = _field.fontSharedMaterial.name;
				// The second underscore-separated part of the current material's name is matched,
				// ignoring case, against the end of each new material's name. For example, a part
				// Outline matches the first material whose name ends in outline.
				var split = m.Split(new char[] {'_'});
				if (split.Length < 2)
				{
					Debug.LogErrorFormat("RuntimeLocalizeTMProFont.UpdateLocalization split length less than 2: {0} : {1}", m, _field.text);
					return;
				}
				m = split[1];
				Material mat = null;
				for (int matIndex = 0; matIndex < pair.Materials.Length; ++matIndex)
				{
					Material iMat = pair.Materials[matIndex];
					if (iMat.name.ToLower().EndsWith(m.ToLower()))
					{
						mat = iMat;
						break;
					}
				}
				// With no match the error is logged, but the font still changes and the old
				// material stays.
				if (mat == null)
				{
					Debug.LogErrorFormat("RuntimeLocalizeTMProFont.UpdateLocalization no material found for: {0} : {1}", m, _field.text);
				}
				_field.font = pair.TMProFont;
				if (mat != null)
				{
					_field.fontSharedMaterial = mat;
				}
				_field.SetAllDirty();
			}
		}
	}

	void Start()
	{
		UpdateLocalization ();
	}
	void Awake()
	{
		Init ();
	}
	TextMeshProUGUI _field;

	void Init()
	{
		if (_field == null) {
			_field = GetComponent<TextMeshProUGUI> ();
			LocalizationDictionary.I.Register (this);
		}
	}


}
