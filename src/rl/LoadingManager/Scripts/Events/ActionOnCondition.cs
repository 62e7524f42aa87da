/*
 * Invokes all actions once after every listed module condition has finished. In Start, it
 * subscribes a one-time handler to each unfinished condition. Each finished condition is removed
 * from the list, and the actions run when the list becomes empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ActionOnCondition : MonoBehaviour 
{
	public List<ModuleCondition> Conditions = new List<ModuleCondition>();
	public List<EventAction> Actions;

	private List<ModuleCondition> _removeList = new List<ModuleCondition>();

	void Awake()
	{
		
	}

	void Start () 
	{
		SubscribeToCondition( Conditions, ConditionFinished );
	}

	protected void Finished()
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				if(gameObject != null)
					Debug.LogErrorFormat( "Action is null in ActionOnEvent: {0}.", gameObject.name );
				continue;
			}

			a.Invoke();
		}
	}

	void ConditionFinished( ModuleCondition condition )
	{
		// Removing the condition from the list is what drives the count toward zero. An empty list
		// at start means no handler ever runs, so the actions never fire.
		Conditions.Remove( condition );

		if(Conditions.Count == 0)
			Finished();
	}

	private void SubscribeToCondition( List<ModuleCondition> list, System.Action<ModuleCondition> handler )
	{
		_removeList.Clear();

		for(int i = 0; i < list.Count; i++)
		{
			ModuleCondition condition = list[i];
			// Conditions that are already finished are collected and handled after the loop,
			// because the handler removes entries from the list being iterated.
			if(condition.IsFinished)
				_removeList.Add( condition );
			else
				list[i].Finished.AddOneTime( handler );
		}

		for(int i = 0; i < _removeList.Count; i++)
		{
			handler(_removeList[i]);
		}
	}
}
