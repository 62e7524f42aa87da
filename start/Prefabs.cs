// The prefabs of the level: made with Host.Prefab and registered in the GameObjectPool's entries, as the pool's inspector lists them.
using UnityEngine;

public static class Prefabs
{
    static void Entry(GameObjectPool pool, GameObject prefab, int count)
    {
        pool.Entries.Add(new GameObjectPool.ObjectPoolEntry { Name = prefab.name, Prefab = prefab, Count = count });
    }

    public static void Register(GameObjectPool pool)
    {
        Entry(pool, Host.Prefab("DamageParticle", typeof(DamageParticle)), 15);
    }
}
