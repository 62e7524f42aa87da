/*
 * Shows a possessable actor's heat as a slider. Start hides the bar, and Init then subscribes once
 * to death and to every state change. The main state shows the bar only for enemies, berserk shows
 * it, and out-of-combat, corpse and death hide it. Because Hide deactivates this GameObject,
 * Update copies HeatMeter.Heat into the slider only while the bar is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeatBarUI : MonoBehaviour
{
	public Slider Slider;
	public Image Fill;
	public GameObject Panel;
	
	protected PossessableActorBrain _actor;

	private bool _isEnemy;

	void Start()
	{
		_actor = GetComponentInParent<PossessableActorBrain>();
		
		Hide();

		_isEnemy = _actor is EnemyBrain;

		// The coroutine is started on the actor because Hide just made this GameObject inactive,
		// and an inactive object cannot start coroutines.
		_actor.StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		while (_actor.LifeBrain == null)
		{
			yield return null;
		}
		
		_actor.LifeBrain.Died.AddOneTime(OnDied);
		_actor.AffectedStats.ActorStateChanged.Add(OnVikingStateChanged);
	}

	protected virtual void Show()
	{
		gameObject.SetActive(true);
		Panel.SetActive(true);
	}

	protected virtual void Hide()
	{
		gameObject.SetActive(false);
		Panel.SetActive(false);
	}

	public void Update()
	{
		if (_actor == null || _actor.HeatMeter == null)
		{
			return;
		}
		
		// Heat is copied as it is, so the slider's min and max must match the meter's scale.
		Slider.value = _actor.HeatMeter.Heat;
	}

	protected virtual void OnVikingStateChanged(Stats stats, ActorState state) {
		
		
		if (state == ActorState.Main) {
	    		
	    		if (_isEnemy)
		    {
			    Show();
		    }
		    else
		    {
			    Hide();
		    }
	    } else {
		    
		    if (state == ActorState.Berserk) {
		    	Show();
		    } else if (state == ActorState.OutOfCombat) {
		    	Hide();
		    } else if (state == ActorState.Corpse) {
				Hide();
			}
	    }
    }

	protected virtual void OnDied(DeathHandler died)
	{
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		_actor = null;
	}
}
