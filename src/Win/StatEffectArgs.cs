/// <summary>
/// Pooled argument object that carries the other actor into stat-effect condition checks. Get takes
/// an instance from a static pool created with size 10 and sets OtherActor. ReturnToPool stores the
/// instance back, and Reset clears OtherActor.
/// </summary>
public class StatEffectArgs : IResetable
{
	public ActorBrain OtherActor {get; protected set;}

	public void ReturnToPool()
	{
		Store(this);
	}

	public string ObjectPoolName { get { return string.Empty; } }

	public static StatEffectArgs Get(ActorBrain otherActor)
	{
		var item = Pool.New();
		item.Setup(otherActor);

		return item;
	}

	public static void Store(StatEffectArgs item)
	{
		Pool.Store(item);
	}
	
	public void Setup(ActorBrain otherActor)
	{
		OtherActor = otherActor;
	}
	
	public void Init()
	{
	}

	public void Reset()
	{
		OtherActor = null;
	}

	public void OnTakenFromPool()
	{
	}

	private static ObjectPool<StatEffectArgs> Pool = new ObjectPool<StatEffectArgs>(10);
}
