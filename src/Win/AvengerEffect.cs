/*
 * Grants stacking bonuses to the owning actor each time an ally of the same ActorType dies. Play
 * subscribes OwnerDied once to the owner's death and ActorEvent to the global actor hub. When the
 * owner dies, it unsubscribes from the hub and returns the effect to the pool.
 */
using UnityEngine;

public class AvengerEffect : EffectBehaviour
{
    private ActorBrain _owner;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
    {
        base.Play(actor, target, effect, targetPosition, args);
        _owner = actor;
        _effect = effect;

        actor.Died.AddOneTime(OwnerDied);
        GlobalActorEventsHub.I.EventHub.Add(ActorEvent);
    }

    private void ActorEvent(ActorBrain actor, ActorEventsArgs args)
    {
        if (actor == _owner)
        {
            return;
        }

        if (args.Event != ActorEvents.DeathOfAlly)
        {
            return;
        }

        if (_owner.ActorType != actor.ActorType)
        {
            return;
        }

        // The bonus is floor(Value). For example, a Value of 7.9 gives +7 def, +7 heal and +2 atk,
        // because delta / 3 is integer division.
        var delta = Mathf.FloorToInt(_effect.Value);

        // Stats go up
        _owner.def += delta;
        _owner.LifeBrain.def = _owner.def;
        _owner.atk += delta / 3;

        _owner.Heal(delta, true);
    }

    void OwnerDied(ActorBrain actor, DeathHandler args)
    {
        if (GlobalActorEventsHub.I != null)
            GlobalActorEventsHub.I.EventHub.Remove(ActorEvent);

        // Unity's overloaded equality makes this true once the component has been destroyed.
        if (this == null)
        {
            return;
        }

        if (GameObjectPool.I == null)
        {
            return;
        }

        ReturnToPool();
    }

    public override void Reset()
    {
        base.Reset();
    }
}
