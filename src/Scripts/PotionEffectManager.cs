/*
 * Maps each potion prefab to an effect for a game profile. An effect ID is an index into the
 * working effect list, and _indexes[i] is the ID given to PotionsData.Potions[i]. Initialize
 * reuses the mapping stored in the profile or generates and stores a new one, and lookups run it
 * lazily when state is missing. The DropPotion methods turn an effect into a pooled potion name
 * and hand it to StuffDropper.
 */
using System.Collections.Generic;
using System.Linq;
using MCStorage;
using UnityEngine;
using Random = UnityEngine.Random;

public class PotionEffectManager : MonoBehaviour
{
    public static PotionEffectManager I { get; protected set; }

    public PotionsData PotionsData;
    private List<EffectDefinitionObject> _totalEffects;
    private int[] _indexes;

	private void Start ()
    {
        if (I != null)
        {
            Debug.LogError("More than one PotionEffectManager is present in the scene.");
            return;
        }

        I = this;
	}

    private void SetUpEffects(bool roguelike)
    {
        // In roguelike mode negative effects are appended after the positive ones, so with 4
        // Effects and 2 NegativeEffects the negative IDs are 4 and 5.
        if (roguelike)
        {
            //merge two lists into one
            _totalEffects = new List<EffectDefinitionObject>(
                PotionsData.Effects.Count +
                PotionsData.NegativeEffects.Count);

            _totalEffects.AddRange(PotionsData.Effects);
            _totalEffects.AddRange(PotionsData.NegativeEffects);
        }
        else
        {
            _totalEffects = PotionsData.Effects;
        }
    }

    public int[] GenerateIndexes(bool roguelike)
    {
        SetUpEffects(roguelike);
        var allIndexes = new List<int>(PotionsData.Potions.Count);
        // Every effect ID goes in once, so each effect gets a potion when there are at least as
        // many potions as effects; extra slots get random IDs, which may repeat. Example: 3
        // effects and 5 potions give [0,1,2,r,r], shuffled, and all five are used; 5 effects and 3
        // potions keep only the first 3 shuffled IDs, leaving two effects without a potion.
        var indexPool = Enumerable.Range(0, _totalEffects.Count).ToList();

        while (PotionsData.Potions.Count > indexPool.Count)
        {
            indexPool.Add(Random.Range(0, _totalEffects.Count));
        }

        var indexPoolArray = indexPool.ToArray();
        ShuffleArray(indexPoolArray);

        for (int i = 0; i < PotionsData.Potions.Count; i++)
        {
            allIndexes.Add(indexPoolArray[i]);
        }

        _indexes = allIndexes.ToArray();

        return _indexes;
    }

    void ShuffleArray(int[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            int random = Random.Range(0, array.Length);
            int temp = array[random];
            array[random] = array[i];
            array[i] = temp;
        }
    }

    public int GetEffectID(PotionOrbBrain potion)
    {
        if (_indexes == null || _indexes.Length == 0)
        {
            Initialize(GameProfileManager.Instance.gameProfile);
        }

        // Potions are matched by ObjectPoolName rather than by reference, so a spawned copy with
        // the same ObjectPoolName resolves to its slot.
        var index = PotionsData.Potions.FindIndex(delegate(PotionOrbBrain p)
        {
            return p.ObjectPoolName == potion.ObjectPoolName;
        });

        if (index < 0)
        {
            Debug.LogErrorFormat("Potion: {0} needs to be added to PotionEffectManager.", potion.name);
            return -1;
        }

        return _indexes[index];
    }

    public string GetPotionById(int effectID)
    {
        var index = -1;

        // Reverse lookup: when padded IDs repeat, the first potion slot holding this ID wins. An
        // ID with no slot, including -1 from an unknown effect, logs an error and returns null.
        for (int i = 0; i < _indexes.Length; i++)
        {
            if (_indexes[i] == effectID)
            {
                index = i;
                break;
            }
        }

        if (index < 0)
        {
            Debug.LogErrorFormat("No potion is assigned to effect: {0}.", effectID);
            return null;
        }

        return PotionsData.Potions[index].ObjectPoolName;
    }

    public void DropPotion(int effectID, bool explodeLeft, Vector3 position)
    {
        if (GameObjectPool.I == null)
        {
            return;
        }

        var potionName = GetPotionById(effectID);
        if (potionName == null)
        {
            return;
        }
        StuffDropper.Drop(potionName, explodeLeft, position);
    }

    public void DropPotion(EffectDefinitionObject effect, bool explodeLeft, Vector3 position)
    {
        if (GameObjectPool.I == null)
        {
            return;
        }

        if (_indexes == null || _indexes.Length == 0)
        {
            Initialize(GameProfileManager.Instance.gameProfile);
        }

        var potionName = GetPotionByEffect(effect);
        if (potionName == null)
        {
            return;
        }
        StuffDropper.Drop(potionName, explodeLeft, position);
        StuffDropper.CheckSecondPotionDrop(potionName, explodeLeft, position);
    }

    string GetPotionByEffect(EffectDefinitionObject effect)
    {
        var effectId = _totalEffects.IndexOf(effect);
        return GetPotionById(effectId);
    }

    public EffectDefinitionObject GetEffectByID(int id)
    {
        if (_totalEffects == null)
        {
            Initialize(GameProfileManager.Instance.gameProfile);
        }

        return _totalEffects[id];
    }

    internal void Initialize(GameProfile profile)
    {
        _indexes = profile.potionIndexes;

        // Stored indexes are reused only when their count still matches the potion list; otherwise
        // new ones are generated and written back to the profile.
        if (_indexes == null || _indexes.Length != PotionsData.Potions.Count)
        {
            profile.potionIndexes = GenerateIndexes(profile.itsRoguelike);
        }
        else
        {
            SetUpEffects(profile.itsRoguelike);
        }
    }
}
