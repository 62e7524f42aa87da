/*
 * Keeps one scene-wide camera component that tracks the visible horizontal range, keeps registries
 * of game actors by kind, and answers spatial queries over them. Awake sets the static instance
 * and Start reads the camera and ProCamera2D modules. Each Update then writes the camera position,
 * speed and left/right screen edges into GameGlobals.Global; most on-screen filters below read
 * those edges, so query results reflect the last Update. Actors add and remove themselves through
 * the Register/UnRegister pairs, and the nearest, greedy and in-radius searches walk those lists.
 * After a start-up frame delay, Update also runs a stuck check that adds threats to off-screen
 * enemies and kills ones left outside the module boundaries too long.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine;

public class cameraScript : MonoBehaviour {
    /// <summary>
    /// Fetched in Start; Update raises its volume a little each frame.
    /// </summary>
    private AudioSource audioSource;
    private float counterEnemies = 0f;
    private float counterLucznik = 0f;
    /// <summary>
    /// Counts, over every viking player, the picked-up power-ups whose type equals stat, and
    /// returns true once that total exceeds twice the number of players. Example: with 2 players
    /// the limit is 4, so 5 matching pick-ups returns true and 4 returns false. With no players the
    /// loop adds nothing and 0 &gt; 0 is false.
    /// </summary>
    internal bool PlayersPickupCountIsTooMuch(Stat stat)
    {
        List<VikingPlayer> vikings = GameplayPlayersManager.Instance.VikingPlayers;
        int counter = 0;

        foreach (var player in vikings) {
            List<PowerUp> pickedUps = player.Actor.powerUpManager.GetListOfStats(false);

            foreach (PowerUp pickedUp in pickedUps) {
                if (pickedUp.type == stat) {
                    counter++;
                }
            }
        }
        if (counter > vikings.Count * 2) {
            return true;
        }
        return false;
    }
    private float counterZwiekszenieHP = 0f;
    private float counterZwiekszenieDMG = 0f;
    private float counterZwiekszeniePoints = 0f;
    public int przelicznikPunktowExp = 500;
    /// <summary>
    /// Recomputed every Update from the main camera's orthographic bounds.
    /// </summary>
    public Bounds CameraBounds;
    /// <summary>
    /// Start moves this collider and RightBoundary to local x of minus and plus the camera half
    /// width.
    /// </summary>
    public BoxCollider LeftBoundary;
    public BoxCollider RightBoundary;
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only if it still points at that instance.
    /// </summary>
    public static cameraScript I { get; private set; }
    /// <summary>
    /// Every enemy, viking, destructible, trap (through RegisterDestructible) and follower lands
    /// here; possessableMovingActors takes the same kinds minus destructibles and traps.
    /// </summary>
    private ExposedList<ActorBrain> possessableActors = new ExposedList<ActorBrain>(256);
    private ExposedList<ActorBrain> possessableMovingActors = new ExposedList<ActorBrain>(128);

    /// <summary>
    /// Number of registered souls, taken from the list Count rather than its array length.
    /// </summary>
    public int SoulsGoCount { get { return soulList.Count; } }
    /// <summary>
    /// Read from the ProCamera2D instance in Start; the boundary checks below compare actor x
    /// against its left and right limits.
    /// </summary>
    public ProCamera2DNumericBoundaries ModuleBoundaries { get; protected set; }
    public ProCamera2DShake Shake { get; protected set; }
    public Vector3 SphereCastOriginOffset = new Vector3(0, 15, 0);
    public Vector3 SphereCastDirection = new Vector3(0, -1, 0);
    public float SphereCastMaxDistance = 50;
    public Transform Transform { get; protected set; }
    public Transform MainCameraTransform { get; protected set; }
    /// <summary>
    /// The main camera's z rotation in degrees, in the 0–360 range of eulerAngles, read once in
    /// Awake.
    /// </summary>
    public float CameraAngle { get; protected set; }

    // regular actors
    private ExposedList<ActorBrain> vikingList = new ExposedList<ActorBrain>(16);
    private ExposedList<ActorBrain> enemyList = new ExposedList<ActorBrain>(128);
    private HashSet<ActorBrain> enemyHash = new HashSet<ActorBrain>();
    private ExposedList<ActorBrain> destructibleList = new ExposedList<ActorBrain>(128);
    private HashSet<ActorBrain> destructibleHash = new HashSet<ActorBrain>();
    private ExposedList<ActorBrain> trapList = new ExposedList<ActorBrain>(64);
    private HashSet<ActorBrain> trapHash = new HashSet<ActorBrain>();
    private ExposedList<VikingSoul> soulList = new ExposedList<VikingSoul>(8);
    private ExposedList<ActorBrain> followersList = new ExposedList<ActorBrain>(16);
    /// <summary>
    /// valkyrieList holds living valkyries and deadValkyrieList dead ones; Update moves each
    /// valkyrie between them. activeValkyrieList is rebuilt from scratch every Update.
    /// </summary>
    private ExposedList<ActorBrain> valkyrieList = new ExposedList<ActorBrain>(4);
    private ExposedList<ActorBrain> deadValkyrieList = new ExposedList<ActorBrain>(4);
    private ExposedList<ActorBrain> activeValkyrieList = new ExposedList<ActorBrain>(4);

    /// <summary>
    /// Update counts this down once per frame, so the stuck check starts on about the 201st Update;
    /// once it reaches 0 it stays there and the check runs on every later frame.
    /// </summary>
    private int _stuckCheckFrameDelay = 200;
    /// <summary>
    /// Must run before any other component reads I. A second instance logs and returns without
    /// setting Transform or I, so the first instance keeps serving all callers.
    /// </summary>
    private void Awake()
    {
        if (I != null)
        {
            Debug.LogError("More than one cameraScript in the scene");
            return;
        }
        Transform = transform;
        MainCameraTransform = Camera.main.transform;
        CameraAngle = MainCameraTransform.rotation.eulerAngles.z;
        I = this;
    }
    /// <summary>
    /// Runs after every Awake, so Camera.main and the ProCamera2D instance are expected to exist by
    /// now.
    /// </summary>
    void Start ()
    {
        audioSource = GetComponent<AudioSource>();
        var cam = Camera.main;
        ModuleBoundaries = ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>();
        Shake = cam.GetComponent<ProCamera2DShake>();

        // Half the visible width in world units. Example: orthographicSize 5 and aspect 16/9 give
        // about 8.89, so the screen spans about 17.78 units around the camera x.
        var cameraHalfWidth = cam.orthographicSize * cam.aspect;
        // Seeds the screen edges so queries made before the first Update already have a range.
        GameGlobals.Global.ograniczenieLewe = Transform.position.x - cameraHalfWidth;
        GameGlobals.Global.ograniczeniePrawe = Transform.position.x + cameraHalfWidth;

        // Keeps each collider's local y and z and only moves it to the screen edge along local x.
        LeftBoundary.transform.localPosition = new Vector3(-cameraHalfWidth, LeftBoundary.transform.localPosition.y, LeftBoundary.transform.localPosition.z);
        RightBoundary.transform.localPosition = new Vector3(cameraHalfWidth, RightBoundary.transform.localPosition.y, RightBoundary.transform.localPosition.z);
    }

    public ActorBrain[] GetDeadValkyries { get { return deadValkyrieList.ToArray(); } }
    /// <summary>
    /// Updates globals, rebuilds the valkyrie lists, then, once the frame delay runs out, runs the
    /// stuck check.
    /// </summary>
    void Update ()
    {
        // Fades the audio in by 0.01 per frame; from 0 it takes about 60 frames to reach 0.60, and
        // it stops rising once it is at or above that.
        if (audioSource.volume < 0.60f) {
            audioSource.volume += 0.01f;
        }
        var cam = Camera.main;
        var cameraHalfWidth = cam.orthographicSize * cam.aspect;
        var campos = Transform.position;
        // Per-frame displacement, not per-second speed; it has to be computed before
        // ActualCameraPosition is overwritten on the next line, or it would always be zero.
        GameGlobals.Global.cameraSpeed = campos - GameGlobals.Global.ActualCameraPosition;
        GameGlobals.Global.ActualCameraPosition = campos;
        // These edges drive the on-screen filters of the searches below, which mostly widen them
        // by 1.5 units.
        GameGlobals.Global.ograniczenieLewe = campos.x - cameraHalfWidth;
        GameGlobals.Global.ograniczeniePrawe = campos.x + cameraHalfWidth;
        GameGlobals.Global.ActualCameraWidth = cameraHalfWidth * 2f;
        GameGlobals.Global.ActualCameraHalfWidth = cameraHalfWidth;

        CameraBounds = cam.OrthographicBounds();

        // Only players whose valkyrie is in the NoViking state are looked at; valkyries of other
        // players stay in whichever alive or dead list they were in.
        activeValkyrieList.Clear();
        List<VikingPlayer> vikings = GameplayPlayersManager.Instance.VikingPlayers;
        for (int i = 0; i < vikings.Count; ++i) { 
            VikingPlayer player = vikings[i];
            ValkyrieActor valkyrie = player.Valkyrie.Actor;
            if (player.Valkyrie.State == ValkyrieState.NoViking) {
                activeValkyrieList.Add(valkyrie);
                if (valkyrie.IsAlive()) {
                    // Already filed as alive, so this player needs no change.
                    if (valkyrieList.Contains(valkyrie)) {
                        continue;
                    }
                    valkyrieList.Add(valkyrie);
                    // Removing from the opposite list keeps a valkyrie from appearing as both
                    // alive and dead.
                    deadValkyrieList.Remove(valkyrie);
                } else {
                    if (deadValkyrieList.Contains(valkyrie)) {
                        continue;
                    }
                    deadValkyrieList.Add(valkyrie);
                    valkyrieList.Remove(valkyrie);
                }
            }
        }

        // Returns early while the start-up delay lasts; nothing else in Update follows the check.
        if (_stuckCheckFrameDelay > 0) {
            _stuckCheckFrameDelay--;
            return;
        }

        PeriodicStuckCheck();
    }

    /// <summary>
    /// Glory orbs registered through RegisterGloryOrb, with a set for duplicate checks and a list
    /// for iteration.
    /// </summary>
    private HashSet<orbBrain> gloryHash = new HashSet<orbBrain>();
    private ExposedList<orbBrain> gloryList = new ExposedList<orbBrain>();

    public HashSet<PickupEffectOrbBrain> pickupHash = new HashSet<PickupEffectOrbBrain>();
    private ExposedList<PickupEffectOrbBrain> pickupList = new ExposedList<PickupEffectOrbBrain>();

    /// <summary>
    /// Maps a GameObject to its ActorBrain lookup result, including null results, so GetComponent
    /// runs once per object. Entries are only removed when OnDestroy clears the dictionary, so a
    /// brain added to an object after its first lookup is not seen.
    /// </summary>
    private Dictionary<GameObject, ActorBrain> _brainCache = new Dictionary<GameObject, ActorBrain>();

    public void UnRegisterGloryOrb(orbBrain orbBrain)
    {
        gloryHash.Remove(orbBrain);
        gloryList.Remove(orbBrain);
    }
    public void RegisterGloryOrb(orbBrain orbBrain)
    {
        // The set check makes repeated registration a no-op and keeps the list free of duplicates.
        if (gloryHash.Contains(orbBrain)) {
            return;
        }
        gloryHash.Add(orbBrain);
        gloryList.Add(orbBrain);
    }

    internal void RegisterPowerUpOrb(PickupEffectOrbBrain pickupEffectOrbBrain)
    {
        if (pickupHash.Contains(pickupEffectOrbBrain)) {
            return;
        }
        pickupHash.Add(pickupEffectOrbBrain);
        pickupList.Add(pickupEffectOrbBrain);
    }

    internal void UnRegisterPowerUpOrb(PickupEffectOrbBrain pickupEffectOrbBrain)
    {
        pickupHash.Remove(pickupEffectOrbBrain);
        pickupList.Remove(pickupEffectOrbBrain);
    }

    /// <summary>
    /// Counts registered pickup orbs whose power-up type equals stat. It walks up to Count and
    /// skips entries that compare equal to null, which under Unity's equality also covers destroyed
    /// objects.
    /// </summary>
    internal int PickupsCount(Stat stat)
    {
        var counter = 0;
        for (int i = 0; i < pickupList.Count; i++) {
            PickupEffectOrbBrain el = pickupList.Items[i];
            if (el == null) {
                continue;
            }
            if (el.powerUp.type == stat) {
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// An enemy goes into its own list and into both possessable lists, so possession searches also
    /// see it.
    /// </summary>
    public void RegisterEnemy(EnemyBrain enemy)
    {
        if (enemyHash.Contains(enemy)) {
            return;
        }
        enemyHash.Add(enemy);
        enemyList.Add(enemy);

        possessableActors.Add(enemy);
        possessableMovingActors.Add(enemy);
    }

    /// <summary>
    /// Mirrors RegisterEnemy across all four collections.
    /// </summary>
    public void UnRegisterEnemy(EnemyBrain enemy)
    {
        enemyHash.Remove(enemy);
        enemyList.Remove(enemy);

        possessableActors.Remove(enemy);
        possessableMovingActors.Remove(enemy);
    }

    /// <summary>
    /// A linear Contains stands in for a hash set here, which works for a list sized for 16
    /// vikings.
    /// </summary>
    public void RegisterViking(VikingBrain viking)
    {
        if (vikingList.Contains(viking)) {
            return;
        }
        vikingList.Add(viking);

        possessableActors.Add(viking);
        possessableMovingActors.Add(viking);
    }

    public void UnRegisterViking(VikingBrain viking)
    {
        vikingList.Remove(viking);

        possessableActors.Remove(viking);
        possessableMovingActors.Remove(viking);
    }

    /// <summary>
    /// Destructibles are possessable but not moving, so possessableMovingActors never receives
    /// them.
    /// </summary>
    public void RegisterDestructible(DestructibleBrain destructible)
    {
        if (destructibleHash.Contains(destructible)) {
            return;
        }
        destructibleHash.Add(destructible);
        destructibleList.Add(destructible);
        possessableActors.Add(destructible);
    }

    public void UnRegisterDestructible(DestructibleBrain destructible)
    {
        destructibleHash.Remove(destructible);
        destructibleList.Remove(destructible);

        possessableActors.Remove(destructible);
    }

    /// <summary>
    /// A trap is also registered as a destructible, so it appears in trapList, destructibleList and
    /// possessableActors. If it was already registered as a destructible, that second step returns
    /// early.
    /// </summary>
    public void RegisterTrap(TrapABrain trap)
    {
        if (trapHash.Contains(trap)) {
            return;
        }
        trapHash.Add(trap);
        trapList.Add(trap);
        RegisterDestructible(trap);
    }
    /// <summary>
    /// Undoes both registrations made by RegisterTrap.
    /// </summary>
    public void UnRegisterTrap(TrapABrain trap)
    {
        trapHash.Remove(trap);
        trapList.Remove(trap);
        UnRegisterDestructible(trap);
    }

    public void RegisterSoul(VikingSoul soul)
    {
        if (soulList.Contains(soul)) {
            return;
        }
        soulList.Add(soul);
    }

    public void UnRegisterSoul(VikingSoul soul)
    {
        soulList.Remove(soul);
    }

    /// <summary>
    /// interactiveElementList is declared further down, next to GetClosestInteractiveElement.
    /// </summary>
    public void RegisterInteractiveElement(InteractiveElement ie)
    {
        if (interactiveElementList.Contains(ie)) {
            return;
        }
        interactiveElementList.Add(ie);
    }

    public void UnRegisterInteractiveElement(InteractiveElement ie)
    {
        interactiveElementList.Remove(ie);
    }

    /// <summary>
    /// Followers are added to both possessable lists, like enemies and vikings.
    /// </summary>
    public void RegisterFollower(FollowerBrain follower)
    {
        if (followersList.Contains(follower)) {
            return;
        }
        followersList.Add(follower);
        possessableActors.Add(follower);
        possessableMovingActors.Add(follower);
    }

    public void UnRegisterFollower(FollowerBrain follower)
    {
        followersList.Remove(follower);
        possessableActors.Remove(follower);
        possessableMovingActors.Remove(follower);
    }

    /// <summary>
    /// Runs the stuck check only after the player has entered the current module.
    /// </summary>
    private void PeriodicStuckCheck()
    {
        if (GameGod.I.Level.CurrentModule.PlayerEnteredThisModule == false) { 
            return;
        }
        StuckCheck();
    }

    /// <summary>
    /// Uses a 2-unit margin beyond the module boundaries. Example: with LeftBoundary 10 and
    /// RightBoundary 40, x 7.9 or 42.1 is outside, while x 8 or 42 is not.
    /// </summary>
    public bool IsOutsideBoundaries(ActorBrain actor)
    {
        if (ModuleBoundaries.LeftBoundary - 2 > actor.Transform.position.x) {
            return true;
        }
        if (ModuleBoundaries.RightBoundary + 2 < actor.Transform.position.x) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same left test with the 2-unit margin, ignoring the right boundary.
    /// </summary>
    public bool IsBehindLeftBoundary(ActorBrain actor)
    {
        if (ModuleBoundaries.LeftBoundary - 2 > actor.Transform.position.x) {
            return true;
        }
        return false;
    }
    public bool IsBehindLeftBoundary(Vector3 position)
    {
        if (ModuleBoundaries.LeftBoundary - 2 > position.x) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// While the actor is outside, this adds deltaTime to its OutsideBoundariesCounter; any frame
    /// inside resets it to 0. The counter therefore measures continuous time outside, not total
    /// time.
    /// </summary>
    private bool IsOutsideBoundaries(ActorBrain actor, float deltaTime)
    {
        if (ModuleBoundaries.LeftBoundary - 2 > actor.Transform.position.x) {
            actor.OutsideBoundariesCounter += deltaTime;
            return true;
        }
        if (ModuleBoundaries.RightBoundary + 2 < actor.Transform.position.x) {
            actor.OutsideBoundariesCounter += deltaTime;
            return true;
        }
        actor.OutsideBoundariesCounter = 0;
        return false;
    }

    /// <summary>
    /// Does nothing while any registered enemy is visible with the 0.25 argument. Otherwise it
    /// gives threatless enemies left of the screen a threat toward a random player, then kills
    /// enemies that have stayed outside the module boundaries for more than 7 seconds and adds
    /// threat to the rest.
    /// </summary>
    private void StuckCheck()
    {
        if (enemyList.Count == 0) {
            return;
        }
        bool onScreen = false;
        var enemies = enemyList.Items;
        // Walks the whole Items array rather than Count, so empty slots have to be skipped.
        for (int i = 0; i < enemies.Length; i++) {
            var enemy = enemies[i];
            if (enemy == null) {
                continue;
            }
            if (enemy.IsVisible(0.25f)) {
                onScreen = true;
                break;
            }
        }
        if (onScreen) {
            return;
        }
        // enemies off screen, start check for stucks
        VikingPlayer player = null;
        for (int i = 0; i < enemies.Length; i++) {
            var enemy = enemies[i];
            if (enemy == null) {
                continue;
            }
            if (GameGlobals.Global.ograniczenieLewe > enemy.Transform.position.x) {
                ActorBrain threat = null;
                if (enemy.Threat == null) {
                    player = GameplayPlayersManager.Instance.VikingPlayers.RandomElement();
                    if (player.Actor != null) {
                        threat = player.Actor;
                        // Threat 5 toward the chosen player's actor, added only when that player
                        // has an actor.
                        enemy.AddThreat(threat, 5, true);
                    }
                }
            }
        }
        // Inactive or disabled enemies are skipped here, so their boundary counter neither grows
        // nor resets.
        for (int i = 0; i < enemies.Length; i++) {
            var enemy = enemies[i];
            if (enemy == null) {
                continue;
            }

            if (enemy.isActiveAndEnabled == false) {
                continue;
            }

            // Because this runs every Update after the delay, deltaTime sums to seconds; at 60 fps
            // the 7-second limit is about 420 consecutive frames outside.
            if (IsOutsideBoundaries(enemy, Time.deltaTime)) {
                if (enemy.OutsideBoundariesCounter > 7) {
                    enemy.LifeBrain.KillMe();
                    string actualSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                    // The last loaded scene (index sceneCount − 1) is logged next to the active
                    // scene.
                    string loadedSceneName = UnityEngine.SceneManagement.SceneManager.GetSceneAt(UnityEngine.SceneManagement.SceneManager.sceneCount - 1).name;
                    Debug.LogErrorFormat("StuckCheck killed enemy: {0} in {1}:{2}", enemy.name, actualSceneName, loadedSceneName);
                    // A killed enemy gets no further threat.
                    continue;
                } else {
                    if (player != null) {
                        enemy.AddThreat(player.Actor, 5, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Picks a random viking player and returns its actor's position; it expects at least one
    /// player with an actor.
    /// </summary>
    public Vector3 GetRandomPlayerPosition()
    {
        var vikings = GameplayPlayersManager.Instance.VikingPlayers;
        var randomViking = vikings.RandomElement();
        return randomViking.Actor.Transform.position;
    }

    /// <summary>
    /// Clears list, then refills it with the living ActorBrains found on the non-null objects in
    /// array, looking brains up through _brainCache.
    /// </summary>
    private void CleanUpActorList(GameObject[] array, ExposedList<ActorBrain> list)
    {
        list.Clear();
        for (int i = 0; i < array.Length; i++) {
            if (array[i] == null) {
                continue;
            }
            var go = array[i];
            ActorBrain ab = null;
            if (_brainCache.TryGetValue(go, out ab))
            {
            }
            else
            {
                ab = go.GetComponent<ActorBrain>();
                _brainCache.Add(go, ab);
            }
            if (ab == null) {
                continue;
            }
            if (ab.IsAlive() == false) {
                continue;
            }
            list.Add(ab);
        }
    }

    private bool IsNull(ActorBrain el)
    {
        return el == null;
    }
    /// <summary>
    /// Casting to object makes this a plain reference check, so Unity's overloaded equality for
    /// destroyed objects is not used.
    /// </summary>
    private bool BrainIsNull<T>(GameObject el)
    {
        T component = el.GetComponent<T>();
        return (object)component == null;
    }

    public ActorBrain[] GetAllEnemies()
    {
        return GetAllEnemies(true);
    }

    /// <summary>
    /// With offscreen included, this returns the enemy list's Items array, whose length is its
    /// capacity, so callers meet null slots past Count. Otherwise it builds a new array of non-null
    /// enemies that have a LifeBrain and lie within the screen edges widened by 1.5. Example: edges
    /// 0 and 17.78 keep x from −1.5 to 19.28.
    /// </summary>
    public ActorBrain[] GetAllEnemies(bool includeOffscreen)
    {
        if (includeOffscreen) {
            return enemyList.Items;
        } else {
            var result = new List<ActorBrain>();
            for (int i = 0; i < enemyList.Items.Length; i++) { 
                var actor = enemyList.Items[i];
                if (actor == null) {
                    continue;
                }
                if (actor.LifeBrain == null) {
                    continue;
                }

                var position = actor.Transform.position;
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }

                result.Add(enemyList.Items[i]);
            }
            return result.ToArray();
        }
    }

    /// <summary>
    /// Appends to result without clearing it, so callers clear it themselves when they want only
    /// this call's enemies.
    /// </summary>
    public void GetAllEnemiesNoAlloc(bool includeOffscreen, List<ActorBrain> result)
    {
        GetAllActorsNoAlloc(enemyList.Items, includeOffscreen, result);
    }

    public void GetAllDestructiblesNoAlloc(bool includeOffscreen, List<ActorBrain> result)
    {
        GetAllActorsNoAlloc(destructibleList.Items, includeOffscreen, result);
    }

    /// <summary>
    /// The offscreen branch skips only nulls; the on-screen branch also drops actors without a
    /// LifeBrain and those beyond the screen edges plus 1.5.
    /// </summary>
    private void GetAllActorsNoAlloc(ActorBrain[] actors, bool includeOffscreen, List<ActorBrain> result)
    {
        if (includeOffscreen) {
            foreach (var actor in actors) {
                if (actor == null) {
                    continue;
                }
                result.Add(actor);
            }
        } else {
            for (int i = 0; i < actors.Length; i++) {
                var actor = actors[i];
                if (actor == null) {
                    continue;
                }
                if (actor.LifeBrain == null) {
                    continue;
                }

                var position = actor.Transform.position;
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }

                result.Add(actor);
            }
        }
    }

    /// <summary>
    /// Greedy: returns the first actor in list order that passes every filter, not the nearest,
    /// which saves scanning the rest. A zero radius logs and returns null; a negative radius is
    /// squared, so −3 acts like 3.
    /// </summary>
    public ActorBrain GetClosestActorGreedy(ExposedList<ActorBrain> actors, Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        // If from carries no ActorBrain, sourceActor is null and the self-exclusion below never
        // matches a real actor.
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor))
        {
        }
        else
        {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var fromPosition = from.position;

        // performance
        var allEnemyCount = actors.Count;
        // Iterates only up to Count, so slots past Count are never read.
        var enemies = actors.Items;

        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = enemies[i];
            if (enemy == null) {
                continue;
            }
            // don't select yourself
            if (enemy == sourceActor) {
                continue;
            }
            if (enemy.LifeBrain == null) {
                continue;
            }

            var position = enemy.Transform.position;
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            // Squared 3D distance against squared radius avoids a square root. Example: radius 4
            // gives 16; an actor at offset (3,0,3) has 18 and is rejected.
            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }
            // Basic search flags go through ActorSearch.Resolve last, after the cheaper position
            // checks and the caller's condition.
            if (ActorSearch.Resolve(basicConditions, sourceActor, enemy, position) == false) {
                continue;
            }

            return enemy;
        }

        return null;
    }

    /// <summary>
    /// Same first-match search over a plain List from a point, with no self exclusion and no
    /// ActorSearch flags.
    /// </summary>
    public ActorBrain GetClosestActorGreedy(List<ActorBrain> actors, Vector3 from, float radius, Func<ActorBrain, Vector3, bool> condition = null, bool includeOffscreen = false)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        var fromPosition = from;

        // performance
        var allEnemyCount = actors.Count;

        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = actors[i];
            if (enemy == null) {
                continue;
            }
            if (enemy.LifeBrain == null) {
                continue;
            }

            var position = enemy.Transform.position;
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }

            return enemy;
        }

        return null;
    }

    /// <summary>
    /// Returns the nearest actor inside the radius; strict &lt; keeps the earlier actor on a tie.
    /// It skips nulls and off-screen actors but checks no LifeBrain and takes no condition.
    /// </summary>
    public ActorBrain GetClosestActor(List<ActorBrain> actors, Vector3 from, float radius, bool includeOffscreen = false)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        var minDistance = float.PositiveInfinity;
        var fromPosition = from;
        ActorBrain actorFound = null;

        // performance
        var allEnemyCount = actors.Count;

        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = actors[i];
            if (enemy == null) {
                continue;
            }

            var position = enemy.Transform.position;
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (distance < minDistance) {
                minDistance = distance;
                actorFound = enemy;
            }
        }
        return actorFound;
    }

    /// <summary>
    /// Nearest search limited to actors whose creature size is Giant. Filters run self, size,
    /// hiding, screen, ActorSearch flags, radius, condition; only then is the distance compared
    /// with the best so far.
    /// </summary>
    public ActorBrain GetClosestGiant(ExposedList<ActorBrain> actors, Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false, bool ignoreHiding = false)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor)) {
        } else {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var minDistance = float.PositiveInfinity;
        var fromPosition = from.position;
        ActorBrain closestGiant = null;

        // performance
        var allEnemyCount = actors.Count;
        var enemies = actors.Items;

        // Loops up to Count with no null check, so every entry up to Count is used directly.
        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = enemies[i];
            if (enemy == sourceActor) {
                continue;
            }
            if (enemy.AffectedStats.CreatureSize != CreatureSize.Giant) {
                continue;
            }

            var position = enemy.Transform.position;
            if (ignoreHiding && enemy.IsHiding) {
                continue;
            }
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            if (ActorSearch.Resolve(basicConditions, sourceActor, enemy, position) == false) {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }
            if (distance < minDistance) {
                minDistance = distance;
                closestGiant = enemy;
            }
        }
        return closestGiant;
    }

    /// <summary>
    /// General nearest search over an ExposedList: skips the searching actor itself and, when
    /// asked, hiding actors, then applies screen, flag, radius and condition filters and keeps the
    /// smallest squared distance.
    /// </summary>
    public ActorBrain GetClosestActor(ExposedList<ActorBrain> actors, Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false, bool ignoreHiding = false)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor)) {
        } else {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var minDistance = float.PositiveInfinity;
        var fromPosition = from.position;
        ActorBrain actorFound = null;

        // performance
        var allEnemyCount = actors.Count;
        var enemies = actors.Items;

        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = enemies[i];
            if (enemy == sourceActor) {
                continue;
            }

            var position = enemy.Transform.position;
            if (ignoreHiding && enemy.IsHiding) {
                continue;
            }
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            if (ActorSearch.Resolve(basicConditions, sourceActor, enemy, position) == false) {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }
            if (distance < minDistance) {
                minDistance = distance;
                actorFound = enemy;
            }
        }
        return actorFound;
    }

    /// <summary>
    /// distanceModifier changes the squared distance before both the radius test and the ranking.
    /// Example: a modifier returning d * 0.5 turns 30 into 15, which now passes a radius of 5 (25)
    /// and beats an unmodified actor at 20.
    /// </summary>
    public ActorBrain GetClosestActor(ExposedList<ActorBrain> actors, Transform from, float radius, Func<ActorBrain, float, float> distanceModifier, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false, bool ignoreHiding = false)
    {
        if (distanceModifier == null) {
            Debug.LogError("Using GetClosestActor function version with distanceModifier but distanceModifier is null.");
            return null;
        }
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor)) {
        } else {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var minDistance = float.PositiveInfinity;
        var fromPosition = from.position;
        ActorBrain actorFound = null;

        // performance
        var allEnemyCount = actors.Count;
        var enemies = actors.Items;

        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = enemies[i];
            if (enemy == sourceActor) {
                continue;
            }

            var position = enemy.Transform.position;
            if (ignoreHiding && enemy.IsHiding) {
                continue;
            }
            if (!includeOffscreen) {
                if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                    continue;
                }
                if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                    continue;
                }
            }

            if (ActorSearch.Resolve(basicConditions, sourceActor, enemy, position) == false) {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            distance = distanceModifier(enemy, distance);
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }
            if (distance < minDistance) {
                minDistance = distance;
                actorFound = enemy;
            }
        }
        return actorFound;
    }

    /// <summary>
    /// Searches vikings on screen only, since includeOffscreen keeps its default of false.
    /// </summary>
    public ActorBrain GetClosestViking(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool ignoreHiding = false)
    {
        return GetClosestActor(vikingList, from, radius, condition, basicConditions, ignoreHiding: ignoreHiding);
    }
    public ActorBrain GetClosestViking(Transform from, float radius, Func<ActorBrain, float, float> distanceModifier, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool ignoreHiding = false)
    {
        return GetClosestActor(vikingList, from, radius, distanceModifier, condition, basicConditions, ignoreHiding: ignoreHiding);
    }
    /// <summary>
    /// Without a modifier, the hiding test is folded into the condition lambda and a greedy first
    /// match is returned; with a modifier, it falls back to the full nearest search, because greedy
    /// has no modifier.
    /// </summary>
    public ActorBrain GetClosestVikingGreedy(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool ignoreHiding = false, Func<ActorBrain, float, float> distanceModifier = null)
    {
        if (distanceModifier == null) {
            return GetClosestActorGreedy(vikingList, from, radius, (a, p) => !(ignoreHiding && a.IsHiding) && (condition == null || condition(a, p)), basicConditions);
        } else {
            return GetClosestActor(vikingList, from, radius, distanceModifier, condition, basicConditions, ignoreHiding: ignoreHiding);
        }
    }
    /// <summary>
    /// Nearest possessable actor of any registered kind, on screen only.
    /// </summary>
    public ActorBrain GetClosestPossesable(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return GetClosestActor(possessableActors, from, radius, condition, basicConditions);
    }
    public ActorBrain GetClosestPossesableGreedy(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return GetClosestActorGreedy(possessableActors, from, radius, condition, basicConditions);
    }
    /// <summary>
    /// Same greedy search, but destructibles and traps are not in this list.
    /// </summary>
    public ActorBrain GetClosestMovingPossesableGreedy(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return GetClosestActorGreedy(possessableMovingActors, from, radius, condition, basicConditions);
    }

    /// <summary>
    /// The cast holds because only RegisterEnemy adds to enemyList and it takes EnemyBrain; a null
    /// result stays null.
    /// </summary>
    public EnemyBrain GetClosestEnemy(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false)
    {
        return (EnemyBrain)GetClosestActor(enemyList, from, radius, condition, basicConditions, includeOffscreen);
    }
    public EnemyBrain GetClosestGiant(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false)
    {
        return (EnemyBrain)GetClosestGiant(enemyList, from, radius, condition, basicConditions, includeOffscreen);
    }
    public FollowerBrain GetClosestFollower(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false)
    {
        return (FollowerBrain)GetClosestActor(followersList, from, radius, condition, basicConditions, includeOffscreen);
    }
    public EnemyBrain GetClosestEnemyGreedy(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None, bool includeOffscreen = false)
    {
        return (EnemyBrain)GetClosestActorGreedy(enemyList, from, radius, condition, basicConditions, includeOffscreen);
    }
    public PossessableActorBrain GetClosestTrap(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return (PossessableActorBrain)GetClosestActor(trapList, from, radius, condition, basicConditions);
    }
    public PossessableActorBrain GetClosestDestructible(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return (PossessableActorBrain)GetClosestActor(destructibleList, from, radius, condition, basicConditions);
    }
    /// <summary>
    /// activeValkyrieList is rebuilt every Update and holds both living and dead valkyries of
    /// NoViking players.
    /// </summary>
    public ActorBrain GetClosestValkyrieActor(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = ActorSearchConditions.None)
    {
        return GetClosestActor(activeValkyrieList, from, radius, condition, basicConditions);
    }
    /// <summary>
    /// Defaults to three search flags combined, and takes the first dead valkyrie that passes
    /// rather than the nearest.
    /// </summary>
    public ActorBrain GetClosestDeadValkyrieActor(Transform from, float radius, Func<ActorBrain, Vector3, bool> condition = null, ActorSearchConditions basicConditions = (ActorSearchConditions.NotMe | ActorSearchConditions.KindOfAlive | ActorSearchConditions.CanBeAffectedByCondition))
    {
        return GetClosestActorGreedy(deadValkyrieList, from, radius, condition, basicConditions);
    }
    /// <summary>
    /// Returns the viking list's Items array, sized by capacity, so trailing slots can be null.
    /// </summary>
    public ActorBrain[] GetAllVikings()
    {
        return vikingList.Items;
    }
    /// <summary>
    /// Replaces the contents of _targets with every registered follower.
    /// </summary>
    public void GetAllFollowers(List<ActorBrain> _targets)
    {
        _targets.Clear();
        foreach (var item in followersList) 
        {
            _targets.Add(item);
        }
    }
    private ExposedList<InteractiveElement> interactiveElementList = new ExposedList<InteractiveElement>();
    /// <summary>
    /// Returns the first element in list order that is within the radius and the screen edges
    /// widened by 1.5, not the nearest.
    /// </summary>
    public InteractiveElement GetClosestInteractiveElement(Transform from, float radius)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        var fromPosition = from.position;

        var enemies = interactiveElementList.Items;

        var allEnemyCount = enemies.Length;
        for (int i = 0; i < allEnemyCount; i++) {
            var enemy = enemies[i];
            if (enemy == null) {
                continue;
            }

            var position = enemy.Transform.position;
            if (position.x < GameGlobals.Global.ograniczenieLewe - 1.5f) {
                continue;
            }
            if (position.x > GameGlobals.Global.ograniczeniePrawe + 1.5f) {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            return enemy;
        }
        return null;
    }
    /// <summary>
    /// Clears result, then adds every non-swarm actor other than the searching one within radius,
    /// in list order and unsorted. No screen filter applies, and the returned count equals
    /// result.Count.
    /// </summary>
    public int GetActorsInRadiusIgnoreSwarm(ExposedList<ActorBrain> actors, Transform from, float radius, System.Collections.Generic.List<ActorBrain> result)
    {
        var fromPosition = from.position;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor)) {
        } else {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var sqrRadius = radius * radius;
        result.Clear();

        // performance
        var allEnemyCount = actors.Count;
        var enemies = actors.Items;

        for(int i = 0; i < allEnemyCount; i++)
        {
            var enemy = enemies[i];
            if (enemy.Swarm) {
                continue;
            }
            // don't select yourself
            if (sourceActor == enemy) {
                continue;
            }
            var position = enemy.transform.position;
            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }

            result.Add(enemy);
        }

        return result.Count;
    }

    /// <summary>
    /// Same as the swarm-ignoring version but keeps swarm actors and accepts an optional condition,
    /// still with no screen filter.
    /// </summary>
    public int GetActorsInRadius(ExposedList<ActorBrain> actors, Transform from, float radius, System.Collections.Generic.List<ActorBrain> result, Func<ActorBrain, Vector3, bool> condition = null)
    {
        var fromPosition = from.position;
        ActorBrain sourceActor = null;
        var fromGameObject = from.gameObject;
        if (_brainCache.TryGetValue(fromGameObject, out sourceActor)) {
        } else {
            sourceActor = from.GetComponent<ActorBrain>();
            _brainCache.Add(fromGameObject, sourceActor);
        }
        var sqrRadius = radius * radius;
        result.Clear();

        // performance
        var allEnemyCount = actors.Count;
        var enemies = actors.Items;

        for(int i = 0; i < allEnemyCount; i++)
        {
            var enemy = enemies[i];
            // don't select yourself
            if (sourceActor == enemy) {
                continue;
            }
            var position = enemy.transform.position;
            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(enemy, position) == false) {
                continue;
            }

            result.Add(enemy);
        }

        return result.Count;
    }

    /// <summary>
    /// Collects every viking within radius in list order; the result is not sorted by distance.
    /// </summary>
    public int GetClosestVikings(Transform from, float radius, List<ActorBrain> result, Func<ActorBrain, Vector3, bool> condition = null)
    {
        return GetActorsInRadius(vikingList, from, radius, result, condition);
    }
    public int GetClosestEnemies(Transform from, float radius, List<ActorBrain> result, Func<ActorBrain, Vector3, bool> condition = null)
    {
        return GetActorsInRadius(enemyList, from, radius, result, condition);
    }
    public int GetClosestEnemiesIgnoreSwarm(Transform from, float radius, List<ActorBrain> result)
    {
        return GetActorsInRadiusIgnoreSwarm(enemyList, from, radius, result);
    }

    // soul
    public VikingSoul GetClosestSoul(Transform from, float radius, Func<VikingSoul, bool> condition = null)
    {
        if (Mathf.Approximately(radius, 0f)) {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var allSouls = soulList.Items;
        var sqrRadius = radius * radius;
        float minDistance = float.PositiveInfinity;
        var fromPosition = from.position;
        VikingSoul soulFound = null;

        var allEnemyCount = allSouls.Length;
        for (int i = 0; i < allEnemyCount; i++) {
            var soul = allSouls[i];
            if (soul == null) {
                continue;
            }
            if (!soul.NeedSending) {
                continue;
            }

            var position = soul.Transform.position;
            if (position.x < GameGlobals.Global.ograniczenieLewe) {
                continue;
            }
            if (position.x > GameGlobals.Global.ograniczeniePrawe) {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius) {
                continue;
            }
            if (condition != null && condition(soul) == false) {
                continue;
            }
            if (distance < minDistance) {
                minDistance = distance;
                soulFound = soul;
            }
        }
        return soulFound;
    }

    /// <summary>
    /// Flattens all three positions to y = 0, so only x and z count; a tie returns false.
    /// </summary>
    public bool IsACloserThanB(Transform from, Transform a, Transform b)
    {
        // set all to 0 height
        var position1 = from.position;
        position1.y = 0;
        var position2 = a.position;
        position2.y = 0;
        var position3 = b.position;
        position3.y = 0;
        var distance1 = (position1 - position2).sqrMagnitude;
        var distance2 = (position1 - position3).sqrMagnitude;
        return distance1 < distance2;
    }

    /// <summary>
    /// Handles nulls first: identical a and b (including both null) returns true, a null a returns
    /// false, a null b returns true. Otherwise it compares x–z distances as in the Transform
    /// overload.
    /// </summary>
    public bool IsACloserThanB(Transform from, ActorBrain a, ActorBrain b)
    {
        if (a == b) {
            return true;
        }
        if (a == null) {
            return false;
        }
        if (b == null) {
            return true;
        }
        // set all to 0 height
        var position1 = from.position;
        position1.y = 0;
        var position2 = a.Transform.position;
        position2.y = 0;
        var position3 = b.Transform.position;
        position3.y = 0;
        var distance1 = (position1 - position2).sqrMagnitude;
        var distance2 = (position1 - position3).sqrMagnitude;
        return distance1 < distance2;
    }

    /// <summary>
    /// Releases the singleton only if it is this instance, then empties the caches and registries
    /// so they hold no references to scene objects.
    /// </summary>
    private void OnDestroy()
    {
        if (this == I) {
            I = null;
        }
        _brainCache.Clear();
        enemyHash.Clear();
        trapHash.Clear();
        destructibleHash.Clear();
        gloryHash.Clear();
        gloryList.Clear(true);
        pickupHash.Clear();
        pickupList.Clear(true);
        vikingList.Clear(true);
        enemyList.Clear(true);
        destructibleList.Clear(true);
        trapList.Clear(true);
        soulList.Clear(true);
        valkyrieList.Clear(true);
        deadValkyrieList.Clear(true);
        possessableActors.Clear(true);
        possessableMovingActors.Clear(true);
        _hitboxCache.Clear();
        ModuleBoundaries = null;
        Transform = null;
    }

    /// <summary>
    /// Caches HitBox lookups per collider, null results included, so repeated hits skip
    /// GetComponent.
    /// </summary>
    private Dictionary<Collider, HitBox> _hitboxCache = new Dictionary<Collider, HitBox>();
    public HitBox GetHitboxFromCollider(Collider other)
    {
        HitBox result = null;
        if (!_hitboxCache.TryGetValue(other, out result))
        {
            result = other.GetComponent<HitBox>();
            _hitboxCache.Add(other, result);
        }
        return result;
    }

    /// <summary>
    /// Nearest registered glory orb within radius and within the screen edges widened by 1.5; ties
    /// keep the earlier orb.
    /// </summary>
    internal orbBrain GetClosestGloryOrb(Vector3 from, float radius)
    {
        if (Mathf.Approximately(radius, 0f))
        {
            Debug.LogError("Searching for closest actor at 0 radius.");
            return null;
        }

        var sqrRadius = radius * radius;
        var minDistance = float.PositiveInfinity;
        var fromPosition = from;
        orbBrain actorFound = null;

        var allEnemyCount = gloryList.Count;
        var enemies = gloryList.Items;

        for (int i = 0; i < allEnemyCount; i++)
        {
            var enemy = enemies[i];
            if (enemy == null)
            {
                continue;
            }

            var position = enemy.Transform.position;
            if (position.x < GameGlobals.Global.ograniczenieLewe-1.5f)
            {
                continue;
            }
            if (position.x > GameGlobals.Global.ograniczeniePrawe+1.5f)
            {
                continue;
            }

            var distance = (position - fromPosition).sqrMagnitude;
            if (distance > sqrRadius)
            {
                continue;
            }
            if (distance < minDistance)
            {
                minDistance = distance;
                actorFound = enemy;
            }
        }
        return actorFound;
    }
}
