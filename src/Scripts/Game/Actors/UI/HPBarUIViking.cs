/*
 * Adds colouring and state-driven visibility to the health bar for possessable actors. After base
 * Init finishes, it picks the fill colour from the actor's state and type: the player colour for
 * the main state, default colours for corpses, out-of-combat actors and enemies by special rank.
 * It also hides corpse and out-of-combat bars. It then subscribes to state changes, enemy
 * special-type changes and resets, and OnVikingStateChanged recolours and shows or hides the bar
 * as the state moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Rewired;

public class HPBarUIViking : HPBarUI
{
	protected PossessableActorBrain _possessableActor;

    public ChangePlayerGlyph UltiGlyph;

    protected override IEnumerator Init() {
        yield return GameGod.I.StartCoroutine(base.Init());
        // Base Init clears _initializationRunning when it ends. It is set again here so that
        // OnActorEnabled stays ignored until this method finishes.
        _initializationRunning = true;

        if (Fill == null) {
            _initializationRunning = false;
            yield break;
        }
        
        // This cast throws InvalidCastException if the actor is not a PossessableActorBrain.
        _possessableActor = (PossessableActorBrain)_actor;

        EnemyBrain enemyBrain = _possessableActor as EnemyBrain;

        ActorState state = _possessableActor.AffectedStats.ActorState;
        
        // The main state is checked first, so a main-state actor is coloured this way whatever its
        // type.
        if (state == ActorState.Main) {
	        UpdateGlyph();
	        Fill.color = _possessableActor.Player.GetPlayerColor();
        } else if (_possessableActor.ActorType == ActorType.Corpse) {
	        Fill.color = GameGod.I.DefaultVikingHpBarColor;

	        // For corpses, Hide waits two frames after the colour is set.
	        yield return null;
	        yield return null;
	        
	        Hide();
        } else if (_possessableActor.ActorType == ActorType.OutOfCombat) {
	        Fill.color = GameGod.I.DefaultEnemyHpBarColor;
	        Hide();
        } else if (enemyBrain != null) {
	        // A special type not listed here leaves the fill colour unchanged.
	        switch (enemyBrain.IsSpecial) {
                case SpecialType.Normal:
                    Fill.color = GameGod.I.DefaultEnemyHpBarColor;
                    break;
                case SpecialType.Champion:
                    Fill.color = GameGod.I.DefaultChampionHpBarColor;
                    break;
		        case SpecialType.Unique:
                    Fill.color = GameGod.I.DefaultUniqueHpBarColor;
                    break;
	        }
	        
	        enemyBrain.SpecialTypeChanged.Add(OnEnemySpecialTypeChanged);
        }
        
        _possessableActor.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
        _possessableActor.OnReset.Add(OnActorReset);

        if (_possessableActor == null)
        {
            Debug.LogErrorFormat("{0} does not have a PossessableActorBrain component", gameObject.transform.parent.name);
        }
        
        _initializationRunning = false;
    }

    protected override void EnsureCorrectVisibility() {
		base.EnsureCorrectVisibility();

	    // Called from OnActorEnabled when the same actor is re-enabled: out-of-combat and corpse
	    // actors stay hidden, and all others are shown.
	    if (_possessableActor.ActorType == ActorType.OutOfCombat || _possessableActor.ActorType == ActorType.Corpse) {
		    Hide();
	    } else {
		    Show();
	    }
    }

	private void UpdateGlyph()
    {
        if (UltiGlyph != null)
        {
	        UltiGlyph.UpdateGlyph();
        }
        
    }

	protected void OnEnemySpecialTypeChanged(EnemyBrain enemyBrain) {
		switch (enemyBrain.IsSpecial) {
			case SpecialType.Normal:
				Fill.color = GameGod.I.DefaultEnemyHpBarColor;
				break;
			case SpecialType.Champion:
				Fill.color = GameGod.I.DefaultChampionHpBarColor;
				break;
			case SpecialType.Unique:
				Fill.color = GameGod.I.DefaultUniqueHpBarColor;
				break;
		}

	}

	protected void OnActorReset(ActorBrain actor) {
		UpdateValue();
    }
    

    protected override void OnDestroy() {
	    base.OnDestroy();

		// base.OnDestroy does not clear _possessableActor, so the actor is still reachable here.
		EnemyBrain enemyBrain = _possessableActor as EnemyBrain;

		if (enemyBrain != null) {
			enemyBrain.SpecialTypeChanged.Remove(OnEnemySpecialTypeChanged);
		}
	    
	    _possessableActor = null;
    }

    protected virtual void OnVikingStateChanged(Stats stats, ActorState state) {
	    if (state == ActorState.Main) {
			UpdateGlyph();
			UpdateValue();
		    Show();
		    
		    Fill.color = _possessableActor.Player.GetPlayerColor();
	    } else if (state == ActorState.Berserk) {
		    // In Berserk, vikings show with their BerserkPlayer colour, destructibles refresh and
		    // hide, and enemies show in the default enemy colour without a value refresh.
		    if (_possessableActor is VikingBrain) {
			    UpdateValue();
			    Show();
			    
			    Fill.color = _possessableActor.BerserkPlayer.GetPlayerColor();
		    } else if (_possessableActor is DestructibleBrain) {
			    UpdateValue();
			    Hide();
		    } else if (_possessableActor is EnemyBrain) {
			    Fill.color = GameGod.I.DefaultEnemyHpBarColor;
			    Show();
		    }

		    
		    
	    } else if (state == ActorState.OutOfCombat) {
		    // Out-of-combat vikings and destructibles hide, while enemies stay visible in the
		    // default enemy colour.
		    if (_possessableActor is VikingBrain || _possessableActor is DestructibleBrain) {
				Hide();
			} else if (_possessableActor is EnemyBrain) {
		    	Fill.color = GameGod.I.DefaultEnemyHpBarColor;
				Show();
			}
	    }
    }
}
