/*
 * Triggers each configured effect at this object's position plus an offset, with the event's actor
 * as source and no target.
 */
using UnityEngine;

public class PlayEffectAtPositionAction : EventAction
{
	public bool UseActorFacing;

	public Vector3 Offset;

	public ActorBrain Actor;

	public EffectDefinitionObject[] Effects;

	public void Awake()
	{
		// When Actor is left unset in the inspector, it falls back to the nearest ActorBrain on
		// this object or its parents.
		if(Actor == null)
			Actor = GetComponentInParent<ActorBrain>();
	}

	protected override void Act( EventActionArgs args = null )
	{
		ActorBrain target = args.Target as ActorBrain;
		ActorBrain actor  = args.Actor  as ActorBrain;

		for(int i = 0; i < Effects.Length; i++)
		{
			EffectDefinition effect = Effects[i].Effect;

			Vector3 offset = Offset;
			// Only the x part of the offset follows the actor's facing. For example, Offset
			// (2,1,0) with facing x of -1 becomes (-2,1,0). The configured Actor wins over the
			// event's actor.
			if(UseActorFacing)
			{
				if(Actor == null)
				{
					if(actor == null)
					{
						Debug.LogErrorFormat( "PlayEffectAtPositionAction uses ActorFacing but Actor is not set and action trigger does not provide actor information. {0}.", transform.GetHierarchyForDebug() );
						// This return ends the whole loop, so none of the remaining effects play
						// either.
						return;
					}
					else
						offset = Vector3.Scale( Offset, new Vector3( actor.FacingVector.x, 1, 1 ) );
				}
				else
					offset = Vector3.Scale( Offset, new Vector3( Actor.FacingVector.x, 1, 1 ) );
			}

			GameGod.I.EffectTriggeredAtPosition( actor, null, effect, transform.position + offset );
		}
	}
}
