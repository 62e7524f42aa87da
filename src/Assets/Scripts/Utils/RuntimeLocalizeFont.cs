/*
 * Replaces the font of this object's Text, or of its TextMesh when there is no Text, with
 * LocalizationDictionary's current font. It registers with the dictionary in Awake and applies the
 * font in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.TextCore;
public class RuntimeLocalizeFont : MonoBehaviour, IHaveTranslation
{

	public void UpdateLocalization()
	{
		// Unity's overloaded == makes a destroyed component compare equal to null, so a call on a
		// destroyed component returns here.
		if (this == null)
			return;
		if (this.gameObject == null)
			return;
		var f = LocalizationDictionary.I.GetFont (); 
		if( f != null )
		{
			if (this._field != null)
			{
				if (this._field.font == f)
					return;
				this._field.font = f;
				if (this._field is MonsterText mt)
					mt.ForceSetDirty();
			}
			else
			{
				if(_fieldFallback == null || _fieldFallback.font == f)
					return;
				_fieldFallback.font = f;
				this.GetComponent<MeshRenderer>().material = f.material;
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
    Text _field;
    TextMesh _fieldFallback;

	void Init()
	{
		if (_field == null) {
			_field = GetComponent<Text> ();
            if(_field == null)
			 _fieldFallback = GetComponent<TextMesh> ();
			LocalizationDictionary.I.Register (this);
		}
	}
}
