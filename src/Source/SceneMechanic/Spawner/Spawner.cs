/*
 * Spawns prefabs off screen to the left or right of the camera, on walkable ground from which a
 * path to a player exists. Spawn picks a random prefab and waits for the virtual Spawn coroutine,
 * which instantiates it and, unless a position is given, runs GetRandomPosition to fill a
 * SimpleContainer. Instances with a Despawner are tracked and handed this spawner, and
 * ReturnObject drops them again. Subclasses override Spawn to adjust the created object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;
using System.Text;
using Apex.PathFinding;
using Apex.WorldGeometry;

public class Spawner : MonoBehaviour
{
    [Tooltip("In seconds")]
    [SerializeField]
    protected float _spawnDelay = 2;    
    [Tooltip("In seconds")]
    [SerializeField]
    protected float _spawnRate = 2;
    [Tooltip("In seconds")]
    [SerializeField]
    protected float _spawnRateChange = -1;
    public SpawnSide SpawnSide;
    public bool UseCameraPosition = true;
    protected bool _isFinished;
    public bool IgnoredForWaveFinish=false;

    [SerializeField]
    protected GameObject[] _spawnPrefabs;

    [SerializeField]
    protected float XShift = 10;

    [SerializeField]
    protected float _spawnerTurnOffSec = 0;

    protected float _spawnDelayCounter;

    protected float _spawnerTurnOffCounter;

    public GenericEvent<Spawner, GameObject> Spawned = new GenericEvent<Spawner, GameObject>();
    public GenericEvent<Spawner> Finished = new GenericEvent<Spawner>();
    protected List<GameObject> _instances = new List<GameObject>();

    public StatIncreaseOverTime HP;
    public StatIncreaseOverTime DMG;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        // Counters are seeded from the serialized settings. The turn-off counter stays at zero
        // unless _spawnerTurnOffSec is positive.
        _spawnDelayCounter = _spawnDelay;

        if (_spawnerTurnOffSec > 0)
        {
            _spawnerTurnOffCounter = _spawnerTurnOffSec;
        }
    }

    public virtual void ReturnObject(GameObject gameObject)
    {
        _instances.Remove(gameObject);
    }

    float spawnCounter;

    public IEnumerator Spawn()
    {
        SimpleContainer<GameObject> ret = new SimpleContainer<GameObject>();
        // A nested coroutine cannot return a value, so the chosen prefab's instance comes back
        // through the SimpleContainer once the virtual Spawn has finished.
        yield return StartCoroutine(Spawn(ret, _spawnPrefabs[UnityEngine.Random.Range(0, _spawnPrefabs.Length)]));
        GameObject instance = ret.Value;

        Spawned.Invoke(this, instance);

        // Only instances carrying a Despawner are added to _instances, the list ReturnObject
        // removes from, and that Despawner is given this spawner.
        Despawner despawner = instance.GetComponent<Despawner>();
        if (despawner != null)
        {
            _instances.Add(instance);
            despawner.SetSpawner(this);
        }
    }

    /// <summary>
    /// Sides used in random mode, cycled by try number: tries 0, 3 and 6 pick a random side, tries
    /// 1, 4 and 7 go left, and tries 2, 5 and 8 go right.
    /// </summary>
    readonly SpawnSide[] _randomRetryTable = new SpawnSide[] { SpawnSide.Random, SpawnSide.Left, SpawnSide.Right };
    List<Vector3> _tries = new List<Vector3>(20+1);
    List<string> _triesReasons = new List<string>(20+1);
    /// <summary>
    /// Returns a random ground point with x zeroed, so horizontal placement comes only from the
    /// camera or spawner offset added later. Without a Ground instance the point is the origin.
    /// </summary>
    private Vector3 GetRandomPositionOnGroundX0()
    {
        Vector3 position;
        if(Ground.I == null)
        {
            Debug.LogErrorFormat("Ground.I does not exist in the current scene. Using Camera position.");
            position = Vector3.zero;
        }
        else
        {
            position = Ground.I.GetRandomPosition();
        }

        position.x = 0;
        return position;
    }

    /// <summary>
    /// Writes a spawn position into ret. With UseCameraPosition it tries up to 25 candidates beside
    /// the camera. It keeps the first one that is off screen, has a walkable cell within 4 cells,
    /// lies at z between 2 and 8, and has a complete path to a player. Otherwise it offsets the
    /// ground point by this spawner's x. The side argument overrides the SpawnSide field.
    /// </summary>
    protected IEnumerator GetRandomPosition(SimpleContainer<Vector3> ret,Apex.Units.IUnitFacade requester, SpawnSide? side=null)
    {
        _tries.Clear();
        _triesReasons.Clear();
        var spawnSide = SpawnSide;
        if (side.HasValue)
        {
            spawnSide = side.Value;
        }

        bool useCamPos = UseCameraPosition;
        Vector3 position = GetRandomPositionOnGroundX0();
        Vector3 parentPosition = Vector3.zero;

        // The path target is one random player, snapped to the nearest walkable cell within 5
        // cells when a grid exists there.
        Vector3 randomPlayerPos = cameraScript.I.GetRandomPlayerPosition();

        var playerGrid = GridManager.instance.GetGrid(randomPlayerPos);
        // most likely condition will be true while spawning but during unittests it's not always
        if (playerGrid != null)
        {
            var nearestC = playerGrid.GetNearestWalkableCell(randomPlayerPos, randomPlayerPos, false, 5, requester);
            if (nearestC != null)
            {
                randomPlayerPos = nearestC.position;
            }
        }

        if (useCamPos)
        {
            Vector3 cameraPosition = GameGlobals.Global.ActualCameraPosition;
            cameraPosition.z = 0;
            cameraPosition.y = 0;
            bool goodPosition = false;
            int triesCount = 0;
            Vector3 potentialPosition = position;
            SpawnSide sideChosen = spawnSide;
            while (!goodPosition && triesCount< 20+5)
            {
                // From try 18 onward the side is forced to Random, so the remaining tries cycle
                // through the retry table instead of repeating one side.
                if(triesCount == 18)
                {
                    spawnSide = SpawnSide.Random;
                }

                parentPosition = cameraPosition;
                position = GetRandomPositionOnGroundX0();
                goodPosition = true;

                if(spawnSide == SpawnSide.Random)
                {
                    parentPosition.x += GetXShift(_randomRetryTable[triesCount% _randomRetryTable.Length],out sideChosen);
                }
                else
                {
                    parentPosition.x += GetXShift(spawnSide, out sideChosen);
                }

                potentialPosition = position + parentPosition;
                var perimeter = (potentialPosition-cameraPosition).normalized;
                // Outside any grid the player's grid is used instead. With neither, the candidate
                // is rejected.
                IGrid grid = GridManager.instance.GetGrid(potentialPosition);
                string reason = string.Empty;
                if (grid == null)
                {
                    grid = playerGrid;
                    if (grid == null)
                    {
                        goodPosition = false;
                        reason = "Grid at this position is null";
                    }
                }

                if (goodPosition)
                {
                    var nearestCell = grid.GetNearestWalkableCell(potentialPosition, potentialPosition, false, 4, requester);
                    if (nearestCell == null || !nearestCell.IsWalkable(requester.attributes))
                    {
                        goodPosition = false;
                        reason = "No walkable cell withing 4 cells distance.";
                    }                    
                    else
                    {
                        // The candidate snaps to the walkable cell's position, so the later
                        // off-screen and z checks test the snapped point.
                        potentialPosition = nearestCell.position;
                    }
                }

                var offscreen = CheckIsOffscreen(potentialPosition);

                // A walkable point is still rejected when it lies on screen.
                if(!offscreen && goodPosition)
                {
                    reason = "Good position but on screen.";
                    goodPosition = false;
                }

                if (potentialPosition.z < 2 || potentialPosition.z > 8)
                {
                    goodPosition = false;
                    reason = "Z outside ground";
                }

                if (goodPosition)
                {
                    CheckPathRequest checkPath = new CheckPathRequest();
                    checkPath.RequestPath(potentialPosition, randomPlayerPos, requester);
                    float tmout = 0;
                    // Waits for the pathfinder for up to one second of accumulated frame time,
                    // checking once per frame.
                    while (!checkPath.IsFinished && tmout < 1)
                    {
                        tmout += Time.deltaTime;
                        yield return null;
                    }

                    if (tmout >= 1)
                    {
                        goodPosition = false;
                        reason = "CheckPathRequest took longer than a second.";
                    }

                    if(goodPosition)
                    {
                        var status = checkPath.Result.status;
                        //path not fully complete etc
                        if (
                            status == PathingStatus.InvalidDestination ||
                            status == PathingStatus.InvalidStart ||
                            status == PathingStatus.NoCell ||
                            status == PathingStatus.Incomplete)
                        {
                            goodPosition = false;
                            reason = "No route exist to a player or it's blocked. status: " + status.ToString();
                        }

                        // Any status other than Complete rejects the spot. For the four statuses
                        // listed above, this later message replaces the earlier one.
                        if (status != PathingStatus.Complete)
                        {
                            goodPosition = false;
                            reason = "Request path status is not PathingStatus.Complete. Status: " + status.ToString();
                        }
                    }
                }
                else if (triesCount % 2 == 0)
                {
                    // Rejected candidates that skip path checking yield on every other try,
                    // spreading the loop over frames instead of running every try in one.
                    yield return null;
                }

                _tries.Add(potentialPosition);
                _triesReasons.Add(reason);
                triesCount += 1;
            }

            if(!goodPosition)
            {
                var sb = new StringBuilder(512);
                sb.AppendLine("Spawning in a bad position after 20 retries:");
                for (int i = 0; i < _tries.Count; i++)
                {
                    sb.Append(i);
                    sb.Append(": ");
                    sb.Append("Tried: ");
                    sb.Append(_tries[i].ToString());
                    sb.Append(" But: ");
                    sb.Append(_triesReasons[i]);
                    sb.AppendLine();
                }
                // After the last failed try the final candidate is used anyway, with z forced to
                // 4, inside the allowed range.
                potentialPosition.z = 4;
                sb.Append("Spawning at: ");
                sb.Append(potentialPosition.ToString());
                sb.AppendLine();
                sb.AppendFormat("Camera position used: {0}", useCamPos);
                sb.AppendFormat("Camera Bounds {0}:{1}", GameGlobals.Global.ograniczenieLewe, GameGlobals.Global.ograniczeniePrawe);
                Debug.LogError(sb.ToString());
            }

            position = potentialPosition;
        }
        else
        {
            // Without the camera, the spawner's own x is added to the ground point, and its y and
            // z are ignored.
            parentPosition = gameObject.transform.position;
            parentPosition.y = 0;
            parentPosition.z = 0;
            position += parentPosition;
        }
        // Final guard for both branches: a z outside 2 to 8 is logged and clamped, so 9.3 becomes
        // 8.
        if(position.z < 2 || position.z > 8)
        {
            Debug.LogErrorFormat("Spawning in a bad position: {0} (z clamped to 2-8)", position.ToString());
            position.z = Mathf.Clamp(position.z, 2f, 8f);
        }
        ret.Value = position;
    }

    /// <summary>
    /// A point is on screen only when x lies strictly between the left and right bounds, so a point
    /// exactly on a bound counts as off screen.
    /// </summary>
    private bool CheckIsOffscreen(Vector3 potentialPosition)
    {
        var x = potentialPosition.x;
        if (x > GameGlobals.Global.ograniczenieLewe && x < GameGlobals.Global.ograniczeniePrawe)
        {
            return false;
        }
        return true;
    }

    private bool CheckRightBoundary(Vector3 potentialPosition, ProCamera2DNumericBoundaries bounds)
    {
        //right
        if (bounds.UseRightBoundary && potentialPosition.x > bounds.RightBoundary)
        {
            return false;
        }
        return true;
    }

    private bool CheckLeftBoundary(Vector3 potentialPosition, ProCamera2DNumericBoundaries bounds)
    {        
        //left
        if(bounds.UseLeftBoundary && potentialPosition.x < bounds.LeftBoundary)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the x offset from the camera for a side: the camera half width plus XShift, negative
    /// for Left. With XShift 10 and half width 8, Left gives -18 and Right gives 18. Random flips a
    /// coin and recurses with the chosen side, which sideChosen reports.
    /// </summary>
    protected float GetXShift(SpawnSide spawnSide, out SpawnSide sideChosen)
    {
        sideChosen = spawnSide;
        switch (spawnSide)
        {
            case SpawnSide.Random:
                sideChosen = UnityEngine.Random.value > 0.5f ? SpawnSide.Right : SpawnSide.Left;
                return GetXShift(sideChosen, out sideChosen);

            case SpawnSide.Left:
                return -XShift - GameGlobals.Global.ActualCameraHalfWidth;

            case SpawnSide.Right:
                return XShift + GameGlobals.Global.ActualCameraHalfWidth;

            default:
                break;
        }

        Debug.LogError("Spawner.GetXShift something went terribly wrong about SpawnSide.");
        return 0;
    }
    //ret is GameObject
    protected virtual IEnumerator Spawn(SimpleContainer<GameObject> ret, GameObject prefab, Vector3? position = null, SpawnSide? side = null)
    {
        // Instantiates first so the instance's unit facade can drive the walkability and path
        // checks. It then places the instance at the given position or a searched one, and hands
        // it back through ret when ret is not null.
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);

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

        if (ret != null)
        {
            ret.Value = instance;
        }
    }

    protected IEnumerator PrewarmSpawn(GameObject prefab)
    {        
        // Instantiates the prefab at y 1000 under this spawner and lets it live one frame. It then
        // deactivates the instance and destroys it a frame later.
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(0, 1000, 0), Quaternion.identity);
        instance.transform.parent = gameObject.transform;
        yield return null;
        instance.SetActive(false);
        yield return null;
        Destroy(instance);
    }

}
/// <summary>
/// Serializable stat that grows by IncreaseValue once more than IncreaseRate seconds have
/// accumulated across Update calls. At most one step is added per call and the leftover time is
/// kept. With rate 5 and the counter reaching 5.2, Value rises once and the counter drops to 0.2.
/// </summary>
[Serializable]
public class StatIncreaseOverTime
{
    public float IncreaseRate;
    public float IncreaseValue;
    public float Value;
    private float _timeCounter;

    public void Update()
    {
        _timeCounter += Time.deltaTime;
        if (_timeCounter > IncreaseRate)
        {
            _timeCounter -= IncreaseRate;
            Value += IncreaseValue;
        }
    }
}
