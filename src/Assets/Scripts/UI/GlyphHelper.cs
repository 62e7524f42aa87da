/*
 * Picks the button picture that matches a player's controller for a given action id. A GlyphData
 * asset registers itself as the shared instance when enabled and holds one ControllerGlyphs entry
 * per kind of controller. Each entry keeps two parallel lists that map action ids to sprites.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public static class GlyphHelper
{
    /// <summary>The button pictures per kind of controller; picks the one of a player's controller for an action.</summary>
    [CreateAssetMenu]
    public class GlyphData : ScriptableObject
    {
        /// <summary>
        /// Set in OnEnable, so the most recently enabled GlyphData asset is the one in use.
        /// </summary>
        public static GlyphData instance;

        public List<ControllerGlyphs> Controllers = new List<ControllerGlyphs>();

        void OnEnable()
        {
            instance = this;
        }

        public Sprite GetGlyphForPlayer(Player player, int actionId = 0)
        {
            // Falls back to the keyboard glyphs when there is no player or the player has no
            // joystick; otherwise only the first joystick's name is used.
            ControllerType type = ControllerType.Keyboard;
            string name = null;
            if (player != null && player.controllers.Joysticks.Count > 0)
            {
                type = ControllerType.Joystick;
                name = player.controllers.Joysticks[0].name;
            }
            ControllerGlyphs match = null;
            for (int i = 0; i < Controllers.Count; i++)
            {
                var c = Controllers[i];
                // The first entry of the right type is taken at once, and a later entry of that
                // type replaces it only when its NameContains is non-empty and occurs in the
                // joystick name. For example, with entries (Joystick, ""), (Joystick, "Xbox") and
                // the joystick "Xbox Controller", the second entry wins.
                if (c.Type == type && (match == null || (!string.IsNullOrEmpty(c.NameContains) && name != null && name.Contains(c.NameContains))))
                {
                    match = c;
                }
            }
            return match != null ? match.Get(actionId) : null;
        }
    }

    [System.Serializable]
    public class ControllerGlyphs
    {
        public ControllerType Type;
        public string NameContains;
        public List<int> ActionIds = new List<int>();
        public List<Sprite> Sprites = new List<Sprite>();

        public Sprite Get(int actionId)
        {
            // Uses the first position of the id in ActionIds and returns null when the id is
            // absent or Sprites has no sprite at that index.
            int index = ActionIds.IndexOf(actionId);
            return index >= 0 && index < Sprites.Count ? Sprites[index] : null;
        }
    }
}

/// <summary>Action ids the UI shows glyphs for.</summary>
public static class InputActions
{
    public const int Confirm = (int)ActionId.Interact;
}
