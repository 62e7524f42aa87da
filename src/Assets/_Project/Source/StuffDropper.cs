/*
 * Spawns pickups from the shared GameObjectPool by type name. InternalDrop fetches and places the
 * pooled object and prepares its explosion vector, and the public Drop overloads then release it
 * through PickupBehaviour.Drop. A null return means there is no pool instance or the pool had no
 * object of that name. CheckSecondPotionDrop adds a second potion drop when a stat-effect tag is
 * set.
 */
using UnityEngine;

public static class StuffDropper 
{
    /// <summary>
    /// Sets the position with the pickup's SpawnOffset added and assigns the extra force before
    /// CalculateExplosionVector runs. It does not call Drop, which leaves the public overloads a
    /// step to adjust the pickup first.
    /// </summary>
    private static PickupBehaviour InternalDrop(string drop, bool explodeLeft, Vector3 position, float additionalDropForce = 0f)
    {
        // Without a pool instance nothing is spawned and no error is logged, unlike the lookup
        // failure below.
        if (GameObjectPool.I == null)
        {
            return null;
        }
        GameObject itemObject = GameObjectPool.I.GetObjectForType(drop, false);
        if (itemObject == null)
        {
            Debug.LogErrorFormat("ActorDropFile.Drop itemObject is null (not found in the pool) {0}",
                new object[] { drop });
            return null;
        }
        PickupBehaviour pickupBehaviour = itemObject.GetComponent<PickupBehaviour>();
        itemObject.transform.position = position + pickupBehaviour.SpawnOffset;
        pickupBehaviour.AdditionalExplosionForce = additionalDropForce;
        pickupBehaviour.CalculateExplosionVector(explodeLeft);

        return pickupBehaviour;
    }

    public static PickupBehaviour Drop(string drop, bool explodeLeft, Vector3 position, float additionalDropForce = 0f)
    {
        var pickup = InternalDrop(drop, explodeLeft, position, additionalDropForce);
        if (pickup == null)
        {
            return null;
        }
        
        pickup.Drop();

        return pickup;
    }

    public static PickupBehaviour Drop(Drop drop, bool explodeLeft, Vector3 position, 
        System.Action<Drop, PickupBehaviour> callback = null, float additionalDropForce = 0f)
    {
        var pickup = InternalDrop(drop.Name, explodeLeft, position, additionalDropForce);
        if (pickup == null)
        {
            return null;
        }

        // The callback runs before pickup.Drop, so it receives the positioned pickup together with
        // its Drop entry before release.
        if (callback != null)
        {
            callback(drop, pickup);
        }

        pickup.Drop();

        return pickup;
    }

    /// <summary>
    /// Spawns another potion if RavenSpawnTwo is set
    /// </summary>
    public static void CheckSecondPotionDrop(string n, bool explodeLeft, Vector3 position, float additionalDropForce = 0f)
    {   
        // Any name starting with Potion qualifies. The extra drop uses the same position and force
        // but passes explodeLeft inverted.
        if (GameGod.I != null && n.StartsWith("Potion") && GameGod.I.StatEffectManager.IsTagSet(null, EffectTags.Raven_SpawnTwo))
        {
            StuffDropper.Drop(n, !explodeLeft, position, additionalDropForce);
        }
    }
}
