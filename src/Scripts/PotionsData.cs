/*
 * Asset holding positive and negative effect lists plus potion prefabs. GetEntries turns the
 * potions into object-pool entries, with one pooled copy per potion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPotionsData")]
public class PotionsData : ScriptableObject, GameObjectPool.IObjectPoolEntryProvider
{
    public List<EffectDefinitionObject> Effects;
    public List<EffectDefinitionObject> NegativeEffects;
    public List<PotionOrbBrain> Potions;
 
    public List<GameObjectPool.ObjectPoolEntry> GetEntries()
    {
        var result = new List<GameObjectPool.ObjectPoolEntry>(Potions.Count);

        foreach (var potion in Potions)
        {
            // Potions without a PoolName are not pooled, so the result can be shorter than
            // Potions.
            if (string.IsNullOrEmpty(potion.PoolName))
            {
                continue;
            }

            result.Add(new GameObjectPool.ObjectPoolEntry
            {
                Count = 1,
                Name = potion.PoolName,
                Prefab = potion.gameObject
            });
        }

        return result;
    }
}
