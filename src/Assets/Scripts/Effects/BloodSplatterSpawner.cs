/*
 * Places a randomly chosen splatter prefab at a position plus Offset. It takes an instance from
 * the object pool by prefab name when a pool exists, and instantiates a new one when there is no
 * pool or the pool gives none.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Leaves a blood splatter where an actor dies.</summary>
public class BloodSplatterSpawner : MonoBehaviour
{
    public List<GameObject> Splatters = new List<GameObject>();
    public Vector3 Offset;

    public GameObject GetSplatter(Vector3 position)
    {
        var prefab = Splatters.RandomElement();
        if (prefab == null)
        {
            return null;
        }
        GameObject splatter = null;
        if (GameObjectPool.I != null)
        {
            splatter = GameObjectPool.I.GetObjectForType(prefab.name, true);
        }
        if (splatter == null)
        {
            splatter = Instantiate(prefab);
        }
        splatter.transform.position = position + Offset;
        return splatter;
    }
}
