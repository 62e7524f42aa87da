/*
 * Holds pooled objects in a min priority queue keyed by the Time.time at which each was enqueued,
 * so Dequeue yields the oldest. Init must run first; it fixes the limit and creates the queue.
 * Enqueue ignores null or inactive objects. When the count exceeds the limit, Enqueue schedules a
 * coroutine on GameGod that returns the oldest object one frame later. CleanUp drains everything.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class CleanUpQueueBase<T> where T : ResetableMonoBehviour
{
	protected Apex.DataStructures.FloatPriorityQueue<T> _queue;

	public int Limit = 20;
	public int SwitchLimit = 20;
	
	private int _actualLimit;
	
	public int ActualLimit { get { return _actualLimit; } }

	internal void Init()
	{
		_actualLimit = Limit;
		_queue = new Apex.DataStructures.FloatPriorityQueue<T>(_actualLimit, Apex.DataStructures.QueueType.Min);
	}

	public int GetPoolingLimit()
	{
		// The pooling limit never drops below 15; for example, a Limit of 10 still yields 15.
		return Mathf.Max(ActualLimit, 15);
	}

	public CleanUpQueueBase()
	{
		
	}

	public void Enqueue(T actor)
	{
		if (actor == null)
			return;
		
		if (!actor.gameObject.activeInHierarchy)
			return;
		
		_queue.Enqueue(actor, Time.time);
		
		if (_queue.Count > _actualLimit)
		{
			GameGod.I.StartCoroutine(_delayedCleanUp());
		}
	}
	
	 private IEnumerator _delayedCleanUp()
	{
		yield return null;
	
		CleanUpFirst();
	}

	public void Remove(T actor)
	{
		if (_queue.Count == 0)
			return;
		
		// Removes only the queue entries whose item is this exact object.
		_queue.Remove(et =>
		{
			if (et.item == actor)
			{
				return true;
			}
			
			return false;
		});
	}

	public virtual void CleanUpFirst(bool destroy = false)
	{
		if (_queue.Count == 0)
			return;
			
		var actor = _queue.Dequeue();

			
		if (actor == null)
		{
			return;
		}

		if (actor.gameObject == null)
		{
			return;
		}

		actor.ReturnToPool();
	}
	
	public void CleanUp()
	{
		while (_queue.Count > 0)
		{
			CleanUpFirst(true);
		}
	}
}
