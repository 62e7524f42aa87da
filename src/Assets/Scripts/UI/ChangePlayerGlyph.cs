using UnityEngine;
using UnityEngine.UI;

/// <summary>A button picture over an actor that shows the glyph of its player's controller for an action.</summary>
public class ChangePlayerGlyph : MonoBehaviour
{
    public Image Image;
    public int ActionId = (int)global::ActionId.Ultimate;

    public void UpdateGlyph()
    {
        var actor = GetComponentInParent<ActorBrain>();
        if (Image == null || actor == null || actor.Player == null || actor.Player._player == null || GlyphHelper.GlyphData.instance == null)
        {
            return;
        }
        Image.sprite = GlyphHelper.GlyphData.instance.GetGlyphForPlayer(actor.Player._player.InputPlayer, ActionId);
    }
}
