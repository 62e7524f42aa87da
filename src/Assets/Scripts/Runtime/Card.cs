/*
 * Wraps a CardDefinition and applies its effect to actors. An OnPossession effect is applied once
 * when Watch is called. Hit-based effects subscribe to the player's hit events, and each hit rolls
 * the effect's Chance. Triggered is invoked before GameGod applies the effect.
 */
using UnityEngine;

public class Card
{
	private CardDefinition cardDefinition;

	public GenericEvent<Card, ActorBrain> Triggered = new GenericEvent<Card, ActorBrain>();

	public Card(CardDefinition cardDefinition)
	{
		this.cardDefinition = cardDefinition;
	}

	public string DisplayName { get { return cardDefinition.DisplayName; } }
	public string Description { get { return cardDefinition.Description; } }
	public EffectDefinition Effect { get { return cardDefinition.Effect; } }
	public Sprite Image { get { return cardDefinition.Image; } }
	public CardDefinition CardDefinition { get { return cardDefinition; } }

	public void TryTrigger(ActorBrain sender, ActorBrain target)
	{
		// The roll is drawn before the destructible check. p is in [0,1], so a Chance of 0.25
		// triggers when p < 0.25, and a Chance of 1 or more always triggers.
		float p = Random.value;

		if (Effect.IgnoreDestructibles && target.ActorType == ActorType.Destructible)
		{
			return;
		}

		if (p < Effect.Chance)
		{
			Triggered.Invoke(this, sender);
			GameGod.I.EffectTriggered(sender, target, Effect, null);
		}
	}

	/// <summary>
	/// OnHit and OnSeek both subscribe to OnHit, and OnBeingHit subscribes to OnBeingHit; any other
	/// trigger type adds no subscription.
	/// </summary>
	public void Watch(VikingPlayer player)
	{
		if (Effect.EffectTriggerType == EffectTriggerType.OnPossession)
		{
			Triggered.Invoke(this, (ActorBrain) player.Possessed);
			GameGod.I.PlayerEffectApplied(this.Effect, player);
			return;
		}
		
		switch (Effect.EffectTriggerType) { 
			case EffectTriggerType.OnHit:
			case EffectTriggerType.OnSeek:
				player.OnHit.Add(OnHitTrigger);
				break;
			case EffectTriggerType.OnBeingHit:
				player.OnBeingHit.Add(OnBeingHitTrigger);
				break;
		}
	}

	void OnHitTrigger(VikingPlayer player, HitArgs args)
	{
		TryTrigger(args.Sender,  args.Target);
	}

	/// <summary>
	/// Works like OnHitTrigger: the effect is tried with the hit's sender as source and its target
	/// as target.
	/// </summary>
	void OnBeingHitTrigger(VikingPlayer player,  HitArgs args)
	{
		TryTrigger(args.Sender, args.Target);
		
	}
}
