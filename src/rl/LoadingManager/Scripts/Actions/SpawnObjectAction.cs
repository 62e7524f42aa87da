/*
 * Spawns one prefab per trigger, either pooled or instantiated, as a child or at a world position.
 * The position can optionally be snapped to a walkable grid cell or clamped in height. A spawned
 * actor inherits the owning parent actor's player and becomes its friend. When ResourceLimit is
 * positive, the spawns are kept in a queue, and the oldest one is deleted, pooled or killed once
 * the count goes over the limit.
 */
using Apex.WorldGeometry;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnObjectAction : EventAction
{
	public Vector3 Offset = Vector3.zero;
	public GameObject Prefab;
	public bool SpawnAsChild;
	public bool UsePooling;

	/// <summary>
	/// Any value of zero or below disables the limit, because every check compares against greater
	/// than zero.
	/// </summary>
	public int ResourceLimit = -1;
	public AboveLimitResourceHandling ResourceHandling;

	public bool ClampY;
	public Range YRange;

	public bool IfWalkable;

	private Queue<GameObject> _resources;
	private Grid _grid;
	/// <summary>
	/// Cached transform, set in Start or lazily in Act if Start has not yet run.
	/// </summary>
	private Transform Transform;

	private DFVModelProps _DFVModelProps;

	

	protected override void Start()
	{
		// Capacity is one above the limit because the queue holds one extra object until the
		// oldest is dequeued.
		if(ResourceLimit > 0)
			_resources = new Queue<GameObject>( ResourceLimit + 1 );

		if(Transform == null)
			Transform = transform;

		base.Start();
	}

	protected override void Act( EventActionArgs args = null )
	{
		// there is something wrong when this object is spawned inside a bundle ( e.g. arena ) - 
		// the component is initialized on Bundle but not on object ==> no transform component set
		if(Transform == null)
			Transform = transform;

		Vector3 pos = Transform.position;

		// The nearest walkable cell is searched on the grid at height zero, then the original
		// height is restored. With no grid or no cell found, nothing is spawned.
		if(IfWalkable)
		{
			if(_DFVModelProps == null)
				_DFVModelProps = new DFVModelProps();

			Vector3 tpos = Transform.position;
			tpos.y = 0f;
			var grid = GridManager.instance.GetGrid(tpos);

			_DFVModelProps.position = tpos;

			if(grid != null)
			{
				// set y to 0 - we are working with global grid here
				var cell = grid.GetNearestWalkableCell( tpos, tpos, false, 5, _DFVModelProps );

				if(cell != null)
				{
					tpos = cell.position;
					tpos.y = Transform.position.y;

					pos = tpos;
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		// Pooled spawns use the prefab's name as the pool key.
		GameObject spawnedObj = null;
		
		// spawn object
		if(UsePooling)
			spawnedObj = GameObjectPool.I.GetObjectForType( Prefab.name, false );
		else
			spawnedObj = GameObject.Instantiate( Prefab );

		// spawn as child
		if(SpawnAsChild)
		{
			// Child spawns use Offset as the local position and ignore the walkable snapping and
			// ClampY.
			spawnedObj.transform.SetParent( Transform, true );
			spawnedObj.transform.localPosition = Offset;
		}

		// or free object
		else
		{
			// Example: a base y of 3 plus an offset y of 2, with YRange 0 to 4, gives y = 4.
			Vector3 position = Offset + pos;
			if(ClampY)
				position.y = Mathf.Clamp( position.y, YRange.Min, YRange.Max );

			spawnedObj.transform.position = position;
		}

		// set spawn player 
		ActorBrain iactor = spawnedObj.GetComponent<ActorBrain>();
		// The owner is looked up on this object or its parents, not on the spawned object.
		ActorBrain iactorParent = GetComponentInParent<ActorBrain>();

		if(iactor != null && iactorParent != null)
		{
			iactor.TranzitiveKillPlayer = iactorParent.Player;
			iactor.OriginPlayer = iactorParent.Player;
			iactorParent.AddFriend( iactor );
		}

		// set limit of resources
		if(ResourceLimit > 0)
		{
			// The queue is created here too in case Act runs before Start.
			if(_resources == null)
				_resources = new Queue<GameObject>( ResourceLimit + 1 );
			_resources.Enqueue( spawnedObj );
			// First in, first out. With a limit of 3, the fourth spawn removes the first one.
			if(_resources.Count > ResourceLimit)
			{
				GameObject gobj = _resources.Dequeue();

				switch(ResourceHandling)
				{
					case AboveLimitResourceHandling.Delete:
						Destroy(gobj);
						break;

					case AboveLimitResourceHandling.ReturnToPool:
						ResetableMonoBehviour reset = gobj.GetComponent<ResetableMonoBehviour>();
						reset.ReturnToPool();
						break;

					case AboveLimitResourceHandling.Kill:
						ActorBrain actor = gobj.GetComponent<ActorBrain>();		
						actor.LifeBrain.KillMe();
						break;
				}
			}
		}
	}
}
