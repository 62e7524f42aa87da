/*
 * Builds and tracks the VikingPlayer objects for the lobby's players, spawning each one only after
 * the ground, object pool and level exist, then rebuilding its saved viking from the profile
 * (level, experience, hp share, potions). When the profile manager asks for it, it writes each
 * player's viking, the valkyrie's hp share and all living followers back into the profile. Spawn
 * positions come from registered valkyrie spots picked by lowest rank and consumed on use. If no
 * spot is usable, a ground point near the camera or the start marker is used. Awake registers the
 * singleton and the serialize callback, Start subscribes to lobby events and replays players
 * already present, and OnDisable undoes these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameGlobals;
using MCStorage;
using UnityEngine;

public class GameplayPlayersManager : MonoBehaviour
{
    public VikingPlayer VikingPlayerPrefab;

    public LobbyPlayersManager LobbyPlayersManagerPrefab;

    public GenericEvent<VikingPlayer> PlayerJoined = new GenericEvent<VikingPlayer>();

    public List<VikingPlayer> VikingPlayers = new List<VikingPlayer>();

    /// <summary>
    /// Assigned in Awake only while no other instance is set, and cleared in OnDisable.
    /// </summary>
    public static GameplayPlayersManager Instance;
    ValkyrieStartMarker _valkyrieStartMarker;

    /// <summary>
    /// Spots returned by GetSpawnSpot are removed, so each registered spot is handed out at most
    /// once until the list is cleared.
    /// </summary>
    private List<ValkyrieStartingSpot> valkyrieSpot = new List<ValkyrieStartingSpot>();

    void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("More than one GameplayPlayersManagers Instance in the scene.");
        }
        else
        {
            Instance = this;
            
            GameProfileManager.Instance.SerializeVikingsRequest.Add(SerializeVikings);
        }
    }

    /// <summary>
    /// Walks the singleton's player list rather than this object's own list. Players without a
    /// viking store StoredViking.Empty, so a later join sees no viking to restore.
    /// </summary>
    public void SerializeVikings()
    {
        var list = Instance.VikingPlayers;
        for (int i = 0; i < list.Count; i++)
        {
            var player = list[i];
            var viking = player.Viking;
            if (viking != null)
            {
                player.PlayerProfile.storedViking = viking.Serialize();

            }
            else
            {
                player.PlayerProfile.storedViking = StoredViking.Empty;
            }
            // Both hp values are cast to float so the share is fractional; for example, 30 of 120
            // gives 0.25 instead of integer zero. A maxHp of zero gives NaN or infinity here
            // rather than an exception.
            var hp = player.Valkyrie.Actor.LifeBrain;
            player.PlayerProfile.ValkyriaHpPercentage = (float)hp.hp / (float)hp.maxHp;
            // The flag is set after the share has been read and is left set.
            hp.immortal = true;
        }
        // The profile's follower list is replaced wholesale by a snapshot of the followers alive
        // right now.
        var followers = new List<StoredFollower>();
        HashSet<FollowerBrain> followersSnapshot = GameGod.I.LivingFollowers;
        foreach (var follower in followersSnapshot)
        {
            followers.Add(follower.Serialize());
        }
        GameProfileManager.Instance.gameProfile.followers = followers;
    }

    public void RegisterValkyrieSpot(ValkyrieStartingSpot spot)
    {
        valkyrieSpot.Add(spot);
    }
    public void ClearValkyrieSpots()
    {
        valkyrieSpot.Clear();
    }
    /// <summary>
    /// Sorts the stored list by rank in ascending order and keeps that order. It filters to spots
    /// that ignore camera bounds or whose x lies more than one unit inside both limits; with limits
    /// 0 and 20, only x in (1, 19) passes. It returns null when nothing passes and leaves all spots
    /// registered.
    /// </summary>
    public ValkyrieStartingSpot GetSpawnSpot()
    {
        if (valkyrieSpot.Count == 0) return null;
        valkyrieSpot = valkyrieSpot.OrderBy(o => o.rank).ToList<ValkyrieStartingSpot>();
        List<ValkyrieStartingSpot> tmpvalkyrieSpot = new List<ValkyrieStartingSpot>();
        for (int i = 0; i < valkyrieSpot.Count; i++)
        {
            if (valkyrieSpot[i].ignoreCameraBoundries == true)
            {
                tmpvalkyrieSpot.Add(valkyrieSpot[i]);
            }
            else if (valkyrieSpot[i].transform.position.x > (GameGlobals.Global.ograniczenieLewe + 1f)
                  && (GameGlobals.Global.ograniczeniePrawe - 1f) > valkyrieSpot[i].transform.position.x)
            {
                tmpvalkyrieSpot.Add(valkyrieSpot[i]);
            }
        }
        if (tmpvalkyrieSpot.Count == 0) return null;
        // A single candidate is returned directly without any random pick.
        if (tmpvalkyrieSpot.Count == 1)
        {
            ValkyrieStartingSpot retV = tmpvalkyrieSpot[0];
            valkyrieSpot.Remove(retV);
            return retV;
        }

        List<ValkyrieStartingSpot> tmpvalkyrieSpot2 = new List<ValkyrieStartingSpot>();
        // Because the list is sorted, the first candidate has the lowest rank, and only candidates
        // sharing that rank are kept.
        int rank = tmpvalkyrieSpot[0].rank;
        for (int i = 0; i < tmpvalkyrieSpot.Count; i++)
        {
            if (rank == tmpvalkyrieSpot[i].rank)
            {
                tmpvalkyrieSpot2.Add(tmpvalkyrieSpot[i]);
            }
        }
        // One of the lowest-ranked candidates is chosen at random, then removed so it cannot be
        // returned again.
        ValkyrieStartingSpot retV2 = tmpvalkyrieSpot2.PickRandom();
        valkyrieSpot.Remove(retV2);
        return retV2;
    }

    void Start()
    {
        _valkyrieStartMarker = ValkyrieStartMarker.I;

        // Joins fire only for later arrivals, so players already in the lobby are fed through the
        // same handler by hand.
        if (LobbyPlayersManager.Instance != null)
        {
            LobbyPlayersManager.Instance.PlayerJoined.Add(LobbyManager_PlayerJoined);
            LobbyPlayersManager.Instance.PlayerDisconnected.Add(LobbyManager_PlayerDisconnected);
            var lobbyPlayersCopy = LobbyPlayersManager.Instance.LobbyPlayers;
            for (int i = 0; i < lobbyPlayersCopy.Count; i++)
            {
                LobbyManager_PlayerJoined(lobbyPlayersCopy[i]);
            }
        }
        else
        {
            // A freshly created lobby manager has no players yet, so only the subscriptions are
            // needed.
            var lobbyManager = Instantiate(LobbyPlayersManagerPrefab);
            lobbyManager.PlayerJoined.Add(LobbyManager_PlayerJoined);
            lobbyManager.PlayerDisconnected.Add(LobbyManager_PlayerDisconnected);
        }
        StartCoroutine(DelayedSpawnFollowers());
    }

    /// <summary>
    /// A scratch list that is filled during an index loop and then removed from VikingPlayers. This
    /// keeps the list from shrinking while it is being walked, and the scratch list is cleared
    /// after each pass.
    /// </summary>
    private List<VikingPlayer> _removeList = new List<VikingPlayer>();

    /// <summary>
    /// Releases the viking (a berserk attempt, then loss of control) before the player object is
    /// destroyed. It also drops the player's follower transform from the camera targets.
    /// </summary>
    private void _playerRemove(VikingPlayer player)
    {
        if (player.Viking != null)
        {
            player.Viking.TryGoBerserk();
            player.LostControlOver(player.Viking);
        }
        if (player.Valkyrie != null)
        {
            player.Valkyrie.ResetInteractions();
        }
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.RemoveCameraTarget(player.DifferentAxisFollower.gameObject.transform);
        Destroy(player.gameObject);
    }

    /// <summary>
    /// Runs two passes: the first matches the LobbyPlayer reference, and the second matches the
    /// player number against the input player's id. An entry can therefore be removed even when its
    /// reference differs but its number matches.
    /// </summary>
    void LobbyManager_PlayerDisconnected(LobbyPlayer player)
    {
        for (int i = 0; i < VikingPlayers.Count; i++)
        {
            if (VikingPlayers[i]._player == player)
            {
                VikingPlayer playerToRemove = VikingPlayers[i];
                _playerRemove(playerToRemove);
                _removeList.Add(playerToRemove);
            }
        }
        for (int i = 0; i < _removeList.Count; i++)
        {
            VikingPlayers.Remove(_removeList[i]);
        }
        _removeList.Clear();
        for (int i = 0; i < VikingPlayers.Count; i++)
        {
            if (VikingPlayers[i].GetPlayerNo() == player.InputPlayer.id)
            {
                VikingPlayer playerToRemove = VikingPlayers[i];
                _playerRemove(playerToRemove);
                _removeList.Add(playerToRemove);
            }
        }
        for (int i = 0; i < _removeList.Count; i++)
        {
            VikingPlayers.Remove(_removeList[i]);
        }
        _removeList.Clear();
    }

    /// <summary>
    /// Spawning is deferred to a coroutine because it waits several frames for scene objects.
    /// </summary>
    void LobbyManager_PlayerJoined(LobbyPlayer player)
    {
        StartCoroutine(DelayedJoin(player));
    }


    /// <summary>
    /// Waits without limit for the object pool, up to 10 frames for the ground (logging an error
    /// and giving up after that), then without limit for GameGod and its level. Followers are not
    /// spawned in the _VikingPaths region.
    /// </summary>
    IEnumerator DelayedSpawnFollowers()
    {
        while (GameObjectPool.I == null || !GameObjectPool.I.Initialized)
        {
            yield return null;
        }

        //Get the main camera.
        Camera camera = Camera.main;

        //Find the ground.
        Ground ground = Ground.I;
        int groundCheckCounter = 10;
        while (ground == null && groundCheckCounter > 0)
        {
            groundCheckCounter--;
            yield return null;
            ground = Ground.I;
        }

        if (ground == null)
        {
            Debug.LogError("Ground doesnt exit in the current context");
            yield break;
        }
        yield return null;

        while (GameGod.I == null)
        {
            yield return null;
        }
        while (GameGod.I.Level == null)
        {
            yield return null;
        }
        if (GameGod.I.Level.RegionName == RegionKind._VikingPaths)
        {

        }
        else
        {
                // Takes a spawn spot like a joining player does, so that spot is no longer
                // available to players.
                var startingPosition = GetSpawnPosition(camera, ground);

                yield return null;

                var followers = GameProfileManager.Instance.gameProfile.followers;
                foreach (var f in followers)
                {
                    // Entries with an empty name are skipped. All other followers are placed at
                    // the same starting position.
                    if (!string.IsNullOrEmpty(f.name))
                    {
                        var followerStorage = f;
                        var followerObject = GameObjectPool.I.GetObjectForType(followerStorage.name, false);
                        followerObject.transform.position = startingPosition;

                        var followerBrain = followerObject.GetComponent<FollowerBrain>();
                        followerBrain.SetSkin(followerStorage.skinName);
                        followerBrain.startingHpPercentage = followerStorage.FollowerHpPercentage;
                    }
                }
            
        }

        yield break;
    }
    
    /// <summary>
    /// Prefers a valkyrie spot. Otherwise it takes a random ground point with the camera's x,
    /// replaced by the start marker's x only if the marker lies more than three units inside both
    /// limits; with limits 0 and 20, x 2 is rejected and x 10 is used. The y value is forced to 0.1
    /// either way.
    /// </summary>
    private Vector3 GetSpawnPosition(Camera camera, Ground ground)
    {
        Vector3 startingPosition;
        var sp = GetSpawnSpot();
        if (sp == null)
        {
            startingPosition = ground.GetRandomPosition();
            startingPosition.x = camera.transform.position.x;
            if (_valkyrieStartMarker != null)
            {
                var pos = _valkyrieStartMarker.transform.position;
                if (pos.x > GameGlobals.Global.ograniczenieLewe + 3
                 && GameGlobals.Global.ograniczeniePrawe - 3 > pos.x)
                {
                    startingPosition.x = pos.x;
                }
            }
        }
        else
        {
            startingPosition = sp.transform.position;
        }
        startingPosition.y = .1f;
        return startingPosition;
    }

    /// <summary>
    /// Order matters here: position, pool, instantiate and Init, add to the list, raise
    /// PlayerJoined, set the valkyrie's starting hp, wait for the level, report the level start,
    /// and then restore the saved viking, if any.
    /// </summary>
    IEnumerator DelayedJoin(LobbyPlayer player)
    {
        //Get the main camera.
        Camera camera = Camera.main;

        //Find the ground.
        Ground ground = Ground.I;
        int groundCheckCounter = 10;
        while (ground == null && groundCheckCounter > 0)
        {
            groundCheckCounter--;
            yield return null;
            ground = Ground.I;
        }

        if (ground == null)
        {
            Debug.LogError("Ground doesnt exit in the current context");
            yield break;
        }
        yield return null;

        Vector3 startingPosition = GetSpawnPosition(camera, ground);

        yield return null;

        while (GameObjectPool.I == null || !GameObjectPool.I.Initialized)
        {
            yield return null;
        }

        var vikingPlayer = Instantiate(VikingPlayerPrefab, startingPosition, Quaternion.identity);
        vikingPlayer.Init(player);
        VikingPlayers.Add(vikingPlayer);

        PlayerJoined.Invoke(vikingPlayer);

        // Roguelike runs carry over the stored hp share; other runs start the valkyrie at full
        // health.
        if (GameProfileManager.Instance.gameProfile.itsRoguelike)
        {
            vikingPlayer.Valkyrie.Actor.startingHpPercentage = vikingPlayer.PlayerProfile.ValkyriaHpPercentage;
        }
        else
        {
            vikingPlayer.Valkyrie.Actor.startingHpPercentage = 1f;
        }

        while (GameGod.I == null || GameGod.I.Level == null)
        {
            yield return null;
        }
        if (GameGod.I.Level.RegionName == RegionKind._VikingPaths)
        {
        }
        else
        {
            vikingPlayer.PlayerProfile.levelStatistics.ReportLevelStart();
        }

        // With no stored viking, the player keeps only the valkyrie and the coroutine ends here.
        if (vikingPlayer.PlayerProfile.storedViking == null || !vikingPlayer.PlayerProfile.storedViking.isVikingSet)
        {
            yield break;
        }
        var storedViking = vikingPlayer.PlayerProfile.storedViking;
        var vikingDefinition = GameGod.I.GetSpecificViking(storedViking.VikingType, storedViking.Sex);

        if (vikingDefinition == null)
        {
            Debug.LogErrorFormat("Viking definition for {0} not found in current clan nor in fallback clan. Add Viking to fallback.", storedViking.VikingType);
            yield break;
        }

        vikingPlayer.PlayerProfile.levelStatistics.ReportVikingTime(vikingPlayer.PlayerProfile.storedViking.VikingType);

        PossessableActorBrain viking = null;
        SimpleContainer<PossessableActorBrain> ret = new SimpleContainer<PossessableActorBrain>();
        // The spawned viking comes back through the container, since a coroutine cannot return a
        // value.
        yield return StartCoroutine(GameGod.I.SpawnViking(ret, vikingDefinition.Type, vikingDefinition.Sex, storedViking.VikingHairColor, startingPosition));
        viking = ret.Value;
        if (viking is VikingBrain)
        {
            (viking as VikingBrain).SetStoryActorName(storedViking.name);
        }
        if (viking == null)
        {
            Debug.LogErrorFormat("GameplayPlayerManager, spawning viking from save failed, viking is null, for: {0}, {1}", vikingDefinition.Name, storedViking.VikingHairColor.ToString());
            yield break;
        }

        viking.enemiesKilledByThisChar = storedViking.enemiesKilledByActor;

        viking.DestroyTrees();
        // Waits up to 60 frames for the Spine skeleton, because LevelManager.Init below needs the
        // skeleton animation.
        int vikingSkeletonCounter = 60;
        while (viking.SpineSkeletonAnimation.skeleton == null && vikingSkeletonCounter > 0)
        {
            vikingSkeletonCounter--;
            yield return null;
        }
        if (viking.SpineSkeletonAnimation.skeleton == null)
        {
            Debug.LogError("SpineSkeletonAnimation skeleton has not been created yet.");
            yield break;
        }

        vikingPlayer.AddPossessed(viking);
        viking.LevelManager.Init(viking.SpineSkeletonAnimation);
        // Forces level-ups until the stored level is reached; a viking at level 1 with stored
        // level 4 takes three calls.
        while (viking.LevelManager.CurrentLevel < storedViking.VikingLevel)
        {
            viking.LevelManager.ForceLevelUp();
        }
        if (GameProfileManager.Instance.gameProfile.itsRoguelike)
        {
            viking.startingHpPercentage = storedViking.VikingHpPercentage;
        }
        else
        {
            viking.startingHpPercentage = 1f;
        }

        // Experience is added only after the levels are restored. A true result starts the delayed
        // ulti enable.
        bool ableToUlti = viking.LevelManager.AddExp(storedViking.exp);
        if (ableToUlti)
        {
            StartCoroutine(SetAbleToUlti(viking));
        }
        // Each stored potion ID is applied again as a triggered effect and recorded on the viking
        // as persistent.
        foreach (int potionID in storedViking.potionIDs)
        {
            var potionEffectdefinitionObject = PotionEffectManager.I.GetEffectByID(potionID);
            var potionEffectdefinition = potionEffectdefinitionObject.Effect;
            EffectBehaviour persistentPotion = GameGod.I.EffectTriggered(viking, null, potionEffectdefinition, null);
            viking.AddPersistentPotion(potionID, persistentPotion);
        }
        // Runs last, after levels and potions have changed the stats.
        viking.ResetHealthStats();
    }
    /// <summary>
    /// Delays the ulti flag by 0.2 seconds of scaled time.
    /// </summary>
    IEnumerator SetAbleToUlti(PossessableActorBrain actor)
    {
        yield return new WaitForSeconds(0.2f);
        actor.SetAbleToUlti();
    }

    /// <summary>
    /// Clears the list without destroying the players. It also releases the singleton and the
    /// serialize callback that Awake added.
    /// </summary>
    void OnDisable()
    {
        if (LobbyPlayersManager.Instance != null)
        {
            LobbyPlayersManager.Instance.PlayerJoined.Remove(LobbyManager_PlayerJoined);
            LobbyPlayersManager.Instance.PlayerDisconnected.Remove(LobbyManager_PlayerDisconnected);
        }
        VikingPlayers.Clear();
        Instance = null;
        if (GameProfileManager.Instance != null)
        {
            GameProfileManager.Instance.SerializeVikingsRequest.Remove(SerializeVikings);
        }
    }
}
