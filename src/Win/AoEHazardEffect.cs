/*
 * Runs a pooled area hazard that repeatedly fires a damage action. Play hides the target part and
 * bails out when the actor is not visible or when there is neither a target nor a position.
 * Otherwise it runs the base Play, makes the actor the owner of AoEAction and starts Ticking.
 * Ticking waits Delay, then runs for Duration seconds. During that time each Tick raises Ticked on
 * the hub and then invokes AoEAction. Ticking finally waits FadeOutDuration and returns the object
 * to the pool.
 */
using System.Collections;
using UnityEngine;

public class AoEHazardEffect : EffectBehaviour 
{
	public FloatOptionalRange TickInterval;
	public FloatOptionalRange Delay;
	public FloatOptionalRange FadeOutDuration;
	public AOEdmgAction AoEAction;
	
	
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		if (!actor.IsVisible(-0.25f))
		{
			if (TargetPart != null)
			{
				TargetPart.SetActive(false);
			}

			ReturnToPool();
			return;
		}
		
		if (target == null && !targetPosition.HasValue)
		{
			if (TargetPart != null)
			{
				TargetPart.SetActive(false);
	
				ReturnToPool();
			}
			
			return;
		}
		
		if (TargetPart != null)
		{
			TargetPart.SetActive(true);
		}

		base.Play(actor, target, effect, targetPosition, args);
		
		AoEAction.Owner = actor;
		StartCoroutine(Ticking());
	}
	
	private IEnumerator Ticking()
	{
		float delay = Delay;
		
		// The pooled wait object is stored back under the same delay value it was fetched with.
		var w = WaitForSecondsPool.New(delay);
		yield return w;
		WaitForSecondsPool.Store(w, delay);
		
		float t = 0;
		float duration = this.Duration;
		
		float tickCouter = 0;
		float nextTick = TickInterval;
		
		while (t < duration)
		{
			float dt = Time.deltaTime;
			t += dt;
			
			tickCouter += dt;
			
			// Frame time accumulates until it passes the interval, and the overshoot carries into
			// the next tick. For example, with an interval of 0.5 and 0.2-second frames, the
			// counter reaches 0.6 on the third frame, fires, and keeps 0.1.
			if (tickCouter > nextTick)
			{
				Tick();
				nextTick = TickInterval;
				tickCouter -= nextTick;
			}

			yield return null;
		}

		yield return new WaitForSeconds(FadeOutDuration);
		
		ReturnToPool();
	}

	private void Tick()
	{
		_hub.Invoke(this, new EventHubArgument<EffectBehaviourEvents>(EffectBehaviourEvents.Ticked));
		
		AoEAction.Invoke(null);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void Reset()
	{
		base.Reset();
	}
}
