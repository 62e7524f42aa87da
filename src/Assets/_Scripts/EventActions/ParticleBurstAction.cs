/*
 * Activates and plays one particle system and an array of them, optionally recoloured to the
 * triggering player's colour. For each system it starts a coroutine that deactivates the system's
 * game object once its particles have died out. The colour is only taken when more than one lobby
 * player exists and the triggering actor is an ActorBrain with a player profile; otherwise the
 * systems keep their current start colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleBurstAction : EventAction
{
    public ParticleSystem ParticleSystem;

    public ParticleSystem[] ParticleSystems;

	public bool changeToPlayerColor;

    protected override void Act(EventActionArgs args = null)
    {
		Color32? playerColor = null;
		// args.Actor is read only after the earlier checks pass, so with changeToPlayerColor off a
		// null args is never dereferenced here.
		if (changeToPlayerColor && LobbyPlayersManager.Instance != null && LobbyPlayersManager.Instance.LobbyPlayers.Count > 1 && args.Actor != null) {
			var viking = args.Actor as ActorBrain;
			if (viking != null && viking.Player != null && viking.Player.PlayerProfile != null) {
				playerColor = viking.Player.PlayerProfile.playerColor;
			}
		}


        if (ParticleSystem != null)
        {
			if (changeToPlayerColor) {
				TryChangeToPlayerColor (ParticleSystem, playerColor);
			}
			ParticleSystem.gameObject.SetActive(true);
			ParticleSystem.Play(true);
			StartCoroutine(WatchIsPlayingAndTurnOff(ParticleSystem));
        }

        if (ParticleSystems != null)
        {
            for (int i = 0; i < ParticleSystems.Length; i++)
            {
                var p = ParticleSystems[i];
				if (changeToPlayerColor) {
					TryChangeToPlayerColor (p, playerColor);
				}
				p.gameObject.SetActive (true);
                p.Play(true);
				StartCoroutine(WatchIsPlayingAndTurnOff(p));
            }
        }
    }

	IEnumerator WatchIsPlayingAndTurnOff(ParticleSystem system){
		// Two frames pass before polling starts; IsAlive(true) also counts child systems, so the
		// object is only deactivated when all of them are finished.
		yield return null;
		yield return null;
		while (system.IsAlive(true)) {
			yield return null;
		}
		system.gameObject.SetActive (false);
	}

	private void TryChangeToPlayerColor(ParticleSystem ps, Color32? color) {
		// A null colour means no player colour was found, and the system is left unchanged.
		if (color == null) {
			return;
		}
		var main = ps.main;
		var startColor = main.startColor;
		startColor = new ParticleSystem.MinMaxGradient(color.Value);
		main.startColor = startColor;
	}

}
