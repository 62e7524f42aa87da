/*
 * Spawns pooled enemies through coroutines. Spawn takes an inactive instance, places it at a given
 * or random point, activates it and adds the current HP, DMG and Points values to its stats.
 * RequestSpawn then raises Spawned and links instances that carry a Despawner back to this
 * spawner. Results pass back through a SimpleContainer.
 */
using System.Collections;
using Apex;
using UnityEngine;
using UnityExtensions = Apex.UnityExtensions;

public class EnemySpawner : Spawner
{
    public StatIncreaseOverTime Points;

    protected override IEnumerator Spawn(SimpleContainer<GameObject> ret, GameObject prefab, Vector3? position = null, SpawnSide? side = null)
    {
        yield return StartCoroutine(Spawn(ret, prefab.name, true, position, side));
    }

    protected IEnumerator Spawn(SimpleContainer<GameObject> ret, string enemyType, bool decayOfscreen, Vector3? position = null, SpawnSide? side = null)
    {
        var instance = GameObjectPool.I.GetObjectForTypeButDontActivate(enemyType);

        if (!position.HasValue)
        {
            SimpleContainer<Vector3> pos = new SimpleContainer<Vector3>();
            // The random position comes from a nested coroutine, so it is read from the container
            // only after that finishes.
            yield return StartCoroutine(GetRandomPosition(pos, UnityExtensions.GetUnitFacade(instance), side));
            instance.transform.position = pos.Value;
        }
        else
        {
            instance.transform.position = position.Value;
        }
        
        GameObjectPool.I.ActivateGameObject(instance);

        var enemyBrain = instance.GetComponent<EnemyBrain>();
        // Values are truncated to int, so an HP.Value of 12.8 adds 12.
        enemyBrain.hp += (int)HP.Value;

        if (enemyBrain.LifeBrain != null)
        {
            enemyBrain.points += (int)Points.Value;
        }
        else
        {
            Debug.LogWarningFormat("{0} has no LifeBrain attached.", enemyBrain.gameObject.name);  
        }
        

        enemyBrain.atk += (int)DMG.Value;

        if (decayOfscreen)
        {
            var decayOffscreen = instance.GetComponent<DecayOffscreen>();

            // Added only if absent, so reused pool instances don't collect duplicate components.
            if (decayOffscreen == null)
            {
                instance.AddComponent<DecayOffscreen>();
            }           
        }

        if (ret != null)
        {
            ret.Value = instance;
        }
    }

    public IEnumerator RequestSpawn(SimpleContainer<GameObject> ret, string enemyType, bool decayOffscreen = false, SpawnSide? side = null)
    {
        yield return StartCoroutine(Spawn(ret, enemyType, decayOffscreen, null, side));

        // ret must be non-null here, unlike in Spawn.
        var instance = ret.Value;
        Spawned.Invoke(this, instance);

        var despawner = instance.GetComponent<Despawner>();

        if (despawner != null)
        {
            _instances.Add(instance);
            despawner.SetSpawner(this);               
        }
    }
}
