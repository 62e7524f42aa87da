/*
 * Colors a ring sprite and the start color of its particles together, and swaps the ring sprite
 * per player id; Init applies BaseColor.
 */
using UnityEngine;

[System.Serializable]
public class ManaSlider  {
    public Color BaseColor = Color.white;
    public float Value = 1f;
    public ParticleSystemArcAnimation Particles;
	public SpriteRenderer Image;

	private Color _currentColor;

	public Sprite[] playersRings;

    public void Init()
    {
        SetColor(BaseColor);
    }

    public void SetColor(Color color)
    {
		_currentColor = color;

		var main = Particles.ParticleSystem.main;
		main.startColor = _currentColor;
		Image.color = _currentColor;
    }

	public void SetPlayerRing(int playerId)
	{
		// Ids past the end of playersRings leave the current sprite in place.
		if(playersRings.Length > playerId)
		{
			Image.sprite = playersRings[playerId];
		}
	}    
}
