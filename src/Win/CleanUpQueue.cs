/// <summary>
/// For actors, dequeues the oldest entry, disables its Spine animation, moves it far off to (1500,
/// 1500, 4) and returns it to the pool. An empty queue, a null actor or a missing GameObject is
/// skipped.
/// </summary>
[System.Serializable]
public class CleanUpQueue : CleanUpQueueBase<ActorBrain>
{
	public CleanUpQueue()
	{
		
	}

	public override void CleanUpFirst(bool destroy = false)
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

		actor.SpineSkeletonAnimation.enabled = false;
		
		actor.Transform.position = new UnityEngine.Vector3(1500f, 1500f, 4f);
		actor.ReturnToPool();
	}
}
