/*
 * Runs its actions when this object's own lifecycle step matches the selected Event. Awake, Start,
 * enable, disable and destroy each raise their own event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ActionOnGameObjectEvent : MonoBehaviour
{
	public List<EventAction> Actions;

	public GameObjectEvents Event;

	/// <summary>
	/// Stays false until Start has run, which keeps the first OnEnable from firing StartedOrEnabled
	/// early.
	/// </summary>
	protected bool _hasStarted;

	protected void OnEvent( GameObject actor, GameObjectEventArgs eargs )
	{
		if(Event != eargs.Event)
			return;

		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnGameObjectEvent: {0}.", gameObject.name );
				continue;
			}

			a.Invoke( new EventActionArgs { Object = actor.gameObject } );
		}
	}

	protected void Awake() 
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.Awaken ) );
	}

	protected void Start()
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.Started ) );
		// Unity calls OnEnable before Start. StartedOrEnabled therefore fires once here for the
		// first activation, and afterwards from OnEnable on each re-enable.
		_hasStarted = true;

		OnStartAndEnable();
	}

	protected void OnEnable()
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.Enabled ) );

		if(_hasStarted)
			OnStartAndEnable();
	}

	protected void OnStartAndEnable()
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.StartedOrEnabled ) );
	}

	protected void OnDisable()
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.Disabled ) );
	}

	protected void OnDestroy()
	{
		OnEvent( gameObject, new GameObjectEventArgs( GameObjectEvents.Destroyed ) );
	}
}
