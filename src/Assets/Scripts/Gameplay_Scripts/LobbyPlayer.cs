using MCStorage;
using Rewired;
using UnityEngine;

/// <summary>A person who joined with a controller (a Rewired player) and picked a profile.</summary>
[System.Serializable]
public class LobbyPlayer
{
    public int Id;
    public Player InputPlayer;
    public PlayerProfile profile;

    public LobbyPlayer(Player inputPlayer, PlayerProfile profile)
    {
        InputPlayer = inputPlayer;
        Id = inputPlayer != null ? inputPlayer.id : -1;
        this.profile = profile;
    }

    /// <summary>Lights the player's controllers (light bars) in the profile colour.</summary>
    public void ColorizeGameControler()
    {
        if (InputPlayer == null || profile == null)
        {
            return;
        }
        foreach (Joystick joystick in InputPlayer.controllers.Joysticks)
        {
            var ds4 = joystick.GetExtension<Rewired.ControllerExtensions.DualShock4Extension>();
            if (ds4 != null)
            {
                ds4.SetLightColor(profile.playerColor);
            }
        }
    }
}
