/*
 * A drop table asset: each entry is rolled Count times. Every successful roll drops one item
 * through StuffDropper at a random horizontal offset from the drop position, then asks
 * StuffDropper whether a second potion should follow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A drop table: each entry is rolled (luck adds to its chance) and dropped through StuffDropper.</summary>
[CreateAssetMenu(fileName = "NewActorDropFile")]
public class ActorDropFile : ScriptableObject
{
    public List<Drop> Drops = new List<Drop>();
    public float DropDistanceFromCenter;

    public void DoDrop(bool explodeLeft, float luck = 0f, Transform startTransform = null,
        Action<Drop, PickupBehaviour> pickUpDelegate = null, float customDropDistanceFromCenter = 0f, float additionalForce = 0f)
    {
        // Without a start transform, the drop happens at the world origin.
        DoDrop(explodeLeft, luck, startTransform != null ? startTransform.position : Vector3.zero, pickUpDelegate,
            customDropDistanceFromCenter, additionalForce);
    }

    public void DoDrop(bool explodeLeft, float luck, Vector3 position,
        Action<Drop, PickupBehaviour> pickUpDelegate = null, float customDropDistanceFromCenter = 0f, float additionalForce = 0f)
    {
        // A positive custom distance overrides the asset's value; e.g. 2 spreads items between x -
        // 2 and x + 2.
        float spread = customDropDistanceFromCenter > 0f ? customDropDistanceFromCenter : DropDistanceFromCenter;
        for (int i = 0; i < Drops.Count; i++)
        {
            Drop drop = Drops[i];
            for (int n = 0; n < drop.Count; n++)
            {
                // An item drops when the roll is below Chance plus luck, e.g. Chance 0.3 with luck
                // 0.1 drops on rolls under 0.4.
                if (UnityEngine.Random.value >= drop.Chance + luck)
                    continue;
                Vector3 at = position + new Vector3(UnityEngine.Random.Range(-spread, spread), 0f, 0f);
                StuffDropper.Drop(drop, explodeLeft, at, pickUpDelegate, additionalForce);
                StuffDropper.CheckSecondPotionDrop(drop.Name, explodeLeft, at, additionalForce);
            }
        }
    }
}
