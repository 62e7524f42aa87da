/*
 * Spawner for viking units. RequestSpawn takes a pooled instance of a clan viking chosen by type
 * and sex, places it, and sets its skin, hair colour and optional tree destruction. It then
 * initialises the viking, fires Spawned, and applies the clan's skill runes two frames later. The
 * overridden Spawn instead instantiates a prefab and adds growing HP, damage and range bonuses. It
 * can also surround the viking with guarding enemies whose stats grow the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClansTools;

public class VikingSpawner: Spawner
{
    [Header("Ranged vikings stats")]
    [Tooltip("Only for ranged vikings")]
    public StatIncreaseOverTime ArrowSpeed;
    [Tooltip("Only for ranged vikings")]
    public StatIncreaseOverTime Range;

    [Header("Guarding enemies")]
    [SerializeField]
    private GameObject[] _guardindEnemyPrefabs;
    public StatIncreaseOverTime EnemyPoints;
    public StatIncreaseOverTime EnemyHP;
    public StatIncreaseOverTime EnemyDMG;
    public bool SpawnEnemies;
    /// <summary>
    /// Percent chance of a third guard. It rises by _threeEnemiesChanceIncrease after every guarded
    /// spawn, so with the defaults 20 becomes 21, then 22.
    /// </summary>
    [SerializeField, Range(0, 100)] private int _threeEnemiesChance = 20;
    [SerializeField] private int _threeEnemiesChanceIncrease = 1;

    protected override void Awake()
    {
    }

    protected override void Start()
    {             
        base.Start();
    }

    /// <summary>
    /// Waits one frame, then starts a separate prewarm coroutine for every clan viking, all running
    /// at once.
    /// </summary>
    IEnumerator _prewarmAll()
    {
        yield return null;
        var vikings = ClanManager.Instance.GetClanVikings();                
        for (int i = 0; i < vikings.Count; i++)
        {                        
            StartCoroutine(PrewarmSpawn(vikings[i].Prefab));
        }
    }

    public IEnumerator RequestSpawn(SimpleContainer<PossessableActorBrain> ret, VikingTypes type, VikingSex sex, Color hairColor, Vector3? position = null, SpawnSide? spawnSide = null, bool destroyTrees = false)
    {
        ClansTools.ClanDefinitonsData clanDefinitonsData = null;
        // Also returns the clan definitions whose skill runes are later applied to the new viking.
        var vikingPrefab = ClanManager.Instance.GetSpecificViking(type, sex, out clanDefinitonsData);
        GameObject instanceOriginal = vikingPrefab.Prefab;

        if (instanceOriginal == null)
        {
            Debug.LogError(type + " as a viking type not found in Spawner " + gameObject.name);
            yield break;
        }

        // The instance comes from the pool by prefab name, and its transform is reset to the
        // origin with no rotation before the position search.
        var instanceReq = GameObjectPool.I.GetObjectForType(instanceOriginal.name, false);
        var instance = instanceReq;
        var instanceTransform = instance.transform;

        instanceTransform.position = Vector3.zero;
        instanceTransform.rotation = Quaternion.identity;
        //if position is specified
        if (position == null)
        {
            var pos = new SimpleContainer<Vector3>();
            yield return StartCoroutine(GetRandomPosition(pos, instance.GetUnitFacade(), spawnSide));
            instance.transform.position = pos.Value;
        }
        else //or we override position we got before
        {
            instance.transform.position = position.Value;
        }


        if (instance == null)
        {
            Debug.LogErrorFormat("Spawning Viking for {0} failed.", type);
            
        }
        else
        {
            PossessableActorBrain vikingBrain = instance.GetComponent<PossessableActorBrain>();
            vikingBrain.SetSkin(vikingPrefab.SkinName);
            vikingBrain.SetHairColor(hairColor);
            if (destroyTrees) { vikingBrain.DestroyTrees(); }
            // Skin, hair colour and tree destruction are all set before Init runs.
            vikingBrain.Init();

            // Runes are applied on a later frame, so ret is filled before they take effect.
            StartCoroutine(ApplyClanSkillsNextFrame(vikingBrain, clanDefinitonsData));

            Spawned.Invoke(this, instance);

            Despawner despawner = instance.GetComponent<Despawner>();
            if (despawner != null)
            {
                _instances.Add(instance);
                despawner.SetSpawner(this);
            }

            if (ret != null)
            {
                ret.Value = vikingBrain;
            }
        }
    }

    
    /// <summary>
    /// Waits two frames, then applies every rune listed in the clan's skills to the viking through
    /// the skill rune manager.
    /// </summary>
    IEnumerator ApplyClanSkillsNextFrame(PossessableActorBrain vikingBrain, ClansTools.ClanDefinitonsData clanDefinitonsData)
    {
        yield return null;
        yield return null;        
        ApplyClanSkills(vikingBrain, clanDefinitonsData);
    }

    void ApplyClanSkills(PossessableActorBrain vikingBrain, ClansTools.ClanDefinitonsData clanDefinitonsData)
    {        
        var runes = clanDefinitonsData.Skills;
        for (int i = 0; i < runes.Count; i++)
        {
            var runeName = runes[i];            
            GameGod.I.SkillRunesManager.ApplyRuneToActor(vikingBrain,runeName);
        }
    }

    /// <summary>
    /// Instantiates a random guarding enemy prefab at the position and adds the current EnemyHP,
    /// EnemyPoints and EnemyDMG values, truncated to int, to its base stats.
    /// </summary>
    void SpawnRandomEnemy(Vector3 position)
    {
        int prefabIndex = UnityEngine.Random.Range(0,_guardindEnemyPrefabs.Length);
        GameObject g = GameObject.Instantiate(_guardindEnemyPrefabs[prefabIndex]);
        g.transform.position = position;
        EnemyBrain brain = g.GetComponent<EnemyBrain>();
        brain.hp += (int)EnemyHP.Value;
        brain.points += (int)EnemyPoints.Value;
        brain.atk += (int)EnemyDMG.Value;
    }

    /// <summary>
    /// Works like the base Spawn but instantiates at the origin with no rotation. Once the viking
    /// is placed, it adds the current HP and DMG bonuses, plus Range for ranged vikings, each
    /// truncated to int, so HP.Value 12.7 adds 12.
    /// </summary>
    protected override IEnumerator Spawn(SimpleContainer<GameObject> ret, GameObject prefab, Vector3? position = null, SpawnSide? side = null)
    {
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

        //if position is specified
        if (position == null)
        {
            var pos = new SimpleContainer<Vector3>();
            yield return StartCoroutine(GetRandomPosition(pos, instance.GetUnitFacade(), side));
            instance.transform.position = pos.Value;
        }
        else //or we override position we got before
        {
            instance.transform.position = position.Value;
        }

        PossessableActorBrain vikingBrain = instance.GetComponent<PossessableActorBrain>();

        vikingBrain.hp += (int)HP.Value;
        vikingBrain.atk += (int)DMG.Value;

        RangedVikingBrain rangedViking = vikingBrain as RangedVikingBrain;
        if (rangedViking != null)
        {
            rangedViking.rng += (int)Range.Value;
        }

        // With guards enabled, two enemies always appear, at offsets (2.5, 0.01, 0) and (-0.5,
        // 0.01, -2). A third appears at (0.5, 0.01, 2.5) with the current chance. Range(0, 100)
        // returns 0 to 99, so a chance of 20 means 20 percent.
        if (SpawnEnemies)
        {
            SpawnRandomEnemy(instance.transform.position + new Vector3(2.5f, 0.01f, 0));
            if (UnityEngine.Random.Range(0, 100) < _threeEnemiesChance)
            {
                SpawnRandomEnemy(instance.transform.position + new Vector3(0.5f, 0.01f, 2.5f));
            }
            _threeEnemiesChance += _threeEnemiesChanceIncrease;
            SpawnRandomEnemy(instance.transform.position + new Vector3(-0.5f, 0.01f, -2f));            
        }

        if (ret != null)
        {
            ret.Value = instance;
        }
    }
}
