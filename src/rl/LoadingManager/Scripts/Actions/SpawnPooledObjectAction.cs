using UnityEngine;

public class SpawnPooledObjectAction : EventAction
{
	public string PoolName;

	public Vector3 Offset = Vector3.zero;

	protected override void Act( EventActionArgs args = null )
	{
		// PoolName is the pool key; the object is always parented here, with Offset as its local
		// position.
		GameObject spawnedObj = GameObjectPool.I.GetObjectForType( PoolName, false );

		// there MIGHT be issues with reset when poolname is not name of the object - reset is designed that way, so if you are using PoolName different from PrefabName you ARE responsible for calling ResetableMonoBehaviour Reset method!!!
		IResetable resetable = spawnedObj.GetComponent<IResetable>();
		if(resetable != null)
			resetable.Reset();

		// spawn as child
		spawnedObj.transform.SetParent( gameObject.transform, true );
		spawnedObj.transform.localPosition = Offset;

		// set spawn player 
		ActorBrain iactor = spawnedObj.GetComponent<ActorBrain>();
		// Spawned actors take the parent actor's player and are registered as its friend.
		ActorBrain iactorParent = GetComponentInParent<ActorBrain>();

		if(iactor != null && iactorParent != null)
		{
			iactor.TranzitiveKillPlayer = iactorParent.Player;
			iactor.OriginPlayer = iactorParent.Player;
			iactorParent.AddFriend( iactor );
		}
	}
}
