using UnityEngine;

/// <summary>An object that a pool hands out and takes back.</summary>
public interface IResetable
{
    string ObjectPoolName { get; }

    void Init();

    void Reset();

    void OnTakenFromPool();

    void ReturnToPool();
}

/// <summary>A pooled component: reset when it comes back from the pool, returned to GameObjectPool when done.</summary>
public class ResetableMonoBehviour : MonoBehaviour, IResetable
{
    public string PoolName;

    public virtual string ObjectPoolName
    {
        get { return string.IsNullOrEmpty(PoolName) ? name : PoolName; }
    }

    public virtual void Init()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void OnTakenFromPool()
    {
        Reset();
    }

    public virtual void ReturnToPool()
    {
        if (GameObjectPool.I == null)
        {
            Destroy(gameObject);
            return;
        }
        GameObjectPool.I.PoolObject(ObjectPoolName, gameObject, this);
    }
}
