/*
 * Runs a level built as a chain of stages laid end to end along the x axis. Awake resolves the
 * stage list, turns each random stage into one concrete stage and makes the first stage current.
 * It then starts a coroutine that loads every non-starting module in order, records each module's
 * x range, sizes and warms the object pool, and finally raises LevelLoaded. During play, the
 * current module's events are subscribed one at a time to load the next module, switch to it and
 * unload older ones. When no stage follows, a switch request finishes the level instead. Finishing
 * runs the Finished actions and reports a win unless the game is already over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ClansTools;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

[Serializable]
public class Level : MonoBehaviour, IHaveSceneField
{
    public RegionName RegionName;

    /// <summary>
    /// These are the stages as authored. Awake builds the play order from
    /// ExtraModulesManager.ResolveStages, while GetScenes reads this array directly.
    /// </summary>
    public LevelStage[] Stages;

    public bool IsDeathmatch;
    public bool UseIntroModules = true;
    public bool UseStoryModules = true;
    public bool UseGenericModules = true;
    public bool ShrinkBackPool = true;

    /// <summary>
    /// Concrete stages in play order, built in Awake. LoadAdditionalScene can append more at the
    /// end.
    /// </summary>
    private LinkedList<LevelStage> _stagesLinkedList;

    /// <summary>
    /// Actions that GameWon invokes in list order. ExternalModuleStage adds story-status actions
    /// here.
    /// </summary>
    public List<EventAction> Finished = new List<EventAction>();
    public GenericEvent<Level, ModuleChangedArgs> ModuleChanged = new GenericEvent<Level, ModuleChangedArgs>();

    public Module CurrentModule { get; protected set; }
    public LevelStage CurrentStage { get; protected set; }
    public LevelStage NextStage { get; protected set; }

    public bool IsLoaded { get; protected set; }

    /// <summary>
    /// The node holding CurrentStage. It is null until the first SwitchToNextModule, which sets it
    /// to First.
    /// </summary>
    private LinkedListNode<LevelStage> _currentLinkedNode;
    /// <summary>
    /// The x at which OnLoadNextModule places the next module. Each module that asks for its
    /// successor advances it by its own length.
    /// </summary>
    private float _positionX;
    private WaitForSeconds _waitLoadNextModule = new WaitForSeconds(0.3f);

    private void Awake()
    {
        GameGod.I.Level = this;
        IsLoaded = false;
        GameGlobals.Global.runesLoadingStarted = false;

        var stagesList = new List<LevelStage>();
        var expandedStages = GameGod.I.ExtraModulesManager.ResolveStages(this, GameProfileManager.Instance.gameProfile);

        for (var i = 0; i < expandedStages.Count; i++)
        {
            var stage = expandedStages[i];
            var randomModuleStage = stage as RandomModuleStage;

            if (randomModuleStage != null)
            {
                // GetRandom adds a new SpecificModuleStage whose Parent is the random stage.
                // Later, ProcessLoadedModule on the new stage reaches the random stage's
                // ProcessChildLoadedModule.
                var randomStage = randomModuleStage.GetRandom();
                stagesList.Add(randomStage);
            }
            else
            {
                stagesList.Add(stage);
            }
        }

        _stagesLinkedList = new LinkedList<LevelStage>(stagesList);
        // At least one stage is required, because First is null on an empty list.
        NextStage = _stagesLinkedList.First.Value;

        // Because _currentLinkedNode is still null, this makes the first stage current and
        // subscribes to its module. That module must already exist, as it does for a
        // StartingStage, because a loader-based stage has no Module before loading.
        SwitchToNextModule();
        CurrentStage.Module.Activate();

        RunPreloading();
    }

    public bool IsLast(Module m)
    {
        return _stagesLinkedList.Last.Value.Module == m;
    }

    /// <summary>
    /// This returns the zero-based position of the stage whose module is m, found by a linear walk,
    /// or -1 if no stage has it.
    /// </summary>
    public int IndexOf(Module m)
    {
        var i = 0;
        foreach (var s in _stagesLinkedList)
        {
            if (s.Module == m)
                return i;

            i++;
        }

        return -1;
    }

    public int ModulesCount()
    {
        return _stagesLinkedList.Count;
    }

    private void OnLoadNextModule(Module sender)
    {
        StartCoroutine(DelayOnLoadNextModule(sender));
    }

    private IEnumerator DelayOnLoadNextModule(Module sender)
    {
        yield return _waitLoadNextModule;

        // Positions add up. If the current module starts at 0 and is 20 long, the next one is
        // placed at 20. Stages preloaded by _runPreloading are already loaded, so Load only fires
        // the callback with the existing module.
        _positionX += sender.Length;
        NextStage.Load(_positionX, OnNextModuleLoaded);
    }

    private void RunPreloading()
    {
        StartCoroutine(_runPreloading());
    }

    /// <summary>
    /// The x range of every module loaded by preloading or by LoadAdditionalScene, searched by
    /// GetModuleAtPosition.
    /// </summary>
    private List<ModulePosition> _modulePositions = new List<ModulePosition>();
    /// <summary>
    /// The running end x of the loaded chain, shared with LoadAdditionalScene so that appended
    /// modules start where the last one ends.
    /// </summary>
    private float position;

    private IEnumerator _runPreloading()
    {
        _modulePositions.Clear();

        position = 0;
        foreach (var levelStage in _stagesLinkedList)
        {
            //skip start module - it is preloaded
            if (levelStage is StartingStage)
            {
                // The starting module's length still counts, so later modules are placed after it.
                position += levelStage.Module.Length;
                continue;
            }

            var savedPosition = position;
            // Each module is loaded, processed (which runs the parent stage hooks) and
            // pre-activated before the next one starts. For example, a starting module 10 long
            // followed by modules 20 and 30 long gives ranges 10 to 30 and 30 to 60.
            yield return levelStage.LoadSynchronously(savedPosition, null);
            levelStage.ProcessLoadedModule(this);
            yield return levelStage.Module.PreActivate();
            position += levelStage.Module.Length;
            _modulePositions.Add(new ModulePosition {Stage = levelStage, StartPosition = savedPosition, EndPosition = position});
        }

        // This waits for the pool singleton to exist and finish initializing before it loads
        // region data.
        while (GameObjectPool.I == null || !GameObjectPool.I.Initialized)
            yield return null;

        yield return null;

        GameObjectPool.I.LoadRegionData(RegionName);

        yield return StartCoroutine(ExtendThePool());

        WarmUp();

        while (GameObjectPool.I == null || !GameObjectPool.I.Initialized)
            yield return null;

        AnalyticsProxy.ReportLevelStarted(SceneManager.GetActiveScene().name);

        yield return new WaitForSeconds(0.15f);

        // IsLoaded becomes true only after the pool has been extended and warmed and the short
        // wait has passed.
        IsLoaded = true;
        LoadingManagerEventHub.I.EventHub.Invoke(LoadingManagerEventHub.I, new EventHubArgument<LoadingManagerEvents>(LoadingManagerEvents.LevelLoaded));
    }

    private void WarmUp()
    {
        // This takes 15 DamageParticle objects from the pool and calls SetValues on each with a
        // fixed position, the text "0" and true.
        for (var i = 0; i < 15; i++)
        {
            var particleGO = GameObjectPool.I.GetObjectForType("DamageParticle", false);
            var particle = particleGO.GetComponent<DamageParticle>();
            particle.SetValues(new Vector3(-100, 100, 100), "0", true);
        }
    }

    /// <summary>
    /// Builds a table of how many pooled objects each name needs. For each enemy name it keeps the
    /// largest wave count seen across every stage's encounter and phase encounters, capped at the
    /// cleanup queue's pooling limit. It then adds fixed entries for traps and vikings and extends
    /// the pool to those counts.
    /// </summary>
    private IEnumerator ExtendThePool()
    {
        yield return null;

        var sw = new Stopwatch();
        sw.Start();

        var counts = new Dictionary<string, int>();
        foreach (var levelStage in _stagesLinkedList)
        {
            // The encounter that is found is also stored on the module.
            var encounterFinished = levelStage.Module.SwitchToNextConditions.Find(FindEncounterCondition) as EncounterFinishedCondition;
            if (encounterFinished == null)
                continue;

            var encounter = encounterFinished.Encounter;
            levelStage.Module.Encounter = encounter;

            // If the counts are not ready, this waits one frame and checks once more. If they are
            // still null, the stage is logged and skipped.
            if (encounter.Counts == null)
            {
                yield return null;
            }

            if (encounter.Counts == null)
            {
                Debug.LogErrorFormat("Encounters counts are null for: {0} in: {1}", encounter.name, levelStage.GetModuleName());
                continue;
            }

            // With a limit of 10, a count of 4 and then 12 for the same name stores 4 and then 10.
            // Later counts are compared against the stored, already capped value.
            foreach (var wave in encounter.Counts)
            {
                var currentCount = 0;
                if (!counts.TryGetValue(wave.Name, out currentCount))
                {
                    counts.Add(wave.Name, Mathf.Min(wave.Count, GameGod.I.CleanUpQueue.GetPoolingLimit()));
                }
                else if (wave.Count > currentCount)
                {
                    counts[wave.Name] = Mathf.Min(wave.Count, GameGod.I.CleanUpQueue.GetPoolingLimit());
                }
            }

            // Phase encounters are only reached for stages whose main encounter had counts.
            if (levelStage.Module.PhaseEncounters == null)
                continue;

            foreach (var phase in levelStage.Module.PhaseEncounters)
            {
                if (phase.Counts == null)
                {
                    yield return null;
                }

                if (phase.Counts == null)
                {
                    Debug.LogErrorFormat("Encounters counts are null for: {0} in: {1}", phase.name, phase.transform.GetHierarchyForDebug());
                    continue;
                }

                foreach (var wave in phase.Counts)
                {
                    var currentCount = 0;
                    if (!counts.TryGetValue(wave.Name, out currentCount))
                    {
                        counts.Add(wave.Name, Mathf.Min(wave.Count, GameGod.I.CleanUpQueue.GetPoolingLimit()));
                    }
                    else if (wave.Count > currentCount)
                    {
                        counts[wave.Name] = Mathf.Min(wave.Count, GameGod.I.CleanUpQueue.GetPoolingLimit());
                    }
                }
            }
        }

        // trappers only serves as the out target for the lookups that follow; its value is never
        // read.
        var trappers = -1;
        if (counts.TryGetValue("dwarfTrapper1", out trappers))
        {
            // 20 Trap_DwarfTrapper objects are added only when the dwarfTrapper1 enemy appears.
            counts.Add("Trap_DwarfTrapper", 20);
        }

        // dwarfGlory1 and TrapStun get 1 and 3 only when they are absent, so larger counts from
        // waves are kept.
        if (!counts.TryGetValue("dwarfGlory1", out trappers))
        {
            counts.Add("dwarfGlory1", 1);
        }

        if (!counts.TryGetValue("TrapStun", out trappers))
        {
            counts.Add("TrapStun", 3);
        }

        var clan = ClanManager.Instance.GetCurrentClan();
        foreach (var viking in clan.Vikings)
        {
            // Add throws if the name is already a key. Unlike the lobby loop below, these
            // 15-per-prefab entries are not checked first.
            counts.Add(viking.Prefab.name, 15);
        }

        foreach (var playerLobby in LobbyPlayersManager.Instance.LobbyPlayers)
        {
            var vikingProfile = playerLobby.profile.storedViking;

            if (vikingProfile == null)
            {
                continue;
            }

            if (!vikingProfile.isVikingSet)
            {
                continue;
            }

            // This looks up each lobby player's set viking, which may come from another clan
            // through the out parameter. It adds 15 of its prefab only when the name is not yet
            // counted.
            var vikingDefinition = ClanManager.Instance.GetSpecificViking(vikingProfile.VikingType, vikingProfile.Sex, out clan);

            if (vikingDefinition == null)
            {
                Debug.LogErrorFormat("Viking definition for {0} not found in current clan nor in fallback clan. Add Viking to fallback.", vikingProfile.VikingType);
                continue;
            }

            var go = vikingDefinition.Prefab;

            if (!counts.TryGetValue(go.name, out trappers))
            {
                counts.Add(go.name, 15);
            }
        }

        yield return StartCoroutine(GameObjectPool.I.ExtendCoroutine(counts, ShrinkBackPool));

        // In deathmatch, encounter walls are switched on using the camera's numeric boundaries,
        // provided both the camera and the boundaries exist.
        if (IsDeathmatch)
        {
            var proCamera = ProCamera2D.Instance;
            if (proCamera != null)
            {
                var boundaries = proCamera.GetComponent<ProCamera2DNumericBoundaries>();
                if (boundaries != null)
                {
                    GameGod.I.EncounterWallsManager.On(boundaries);
                }
            }
        }

        sw.Stop();
    }

    /// <summary>
    /// Appends one more module to the end of the chain during play. It clones the external stage
    /// under the level, picks a concrete stage from the clone, and loads and pre-activates it at
    /// the current end x. It then records its range. If the level was on its last stage, the
    /// pending LevelFinished subscription is replaced with the normal module events, so play
    /// continues into the new stage instead of ending.
    /// </summary>
    public IEnumerator LoadAdditionalScene(ExternalModuleStage stage)
    {
        var stageGO = Instantiate(stage.gameObject, transform);
        yield return null;

        var instance = stageGO.GetComponent<ExternalModuleStage>();

        var item = instance.GetRandom();
        _stagesLinkedList.AddLast(item);

        var savedPosition = position;
        yield return item.LoadSynchronously(savedPosition, null);
        item.ProcessLoadedModule(this);
        yield return item.Module.PreActivate();
        position += item.Module.Length;
        _modulePositions.Add(new ModulePosition {Stage = item, StartPosition = savedPosition, EndPosition = position});

        if (NextStage == null)
        {
            CurrentModule.SwitchToNextModule.Remove(LevelFinished);
            NextStage = item;
            CurrentModule.LoadNextModule.AddOneTime(OnLoadNextModule);
            CurrentModule.SwitchToNextModule.AddOneTime(OnSwitchToNextModuleRequested);
            CurrentModule.UnloadPreviousModule.AddOneTime(OnUnloadPreviousModuleRequested);
            CurrentModule.Entered.AddOneTime(OnModuleEntered);
        }
    }

    protected static bool FindEncounterCondition(ModuleCondition condition)
    {
        var encounterFinished = condition as EncounterFinishedCondition;
        return encounterFinished != null;
    }

    /// <summary>
    /// Ranges are open at the start and closed at the end. With ranges 10 to 30 and 30 to 60, x=30
    /// returns the first module, and x=10 returns null because starting modules have no recorded
    /// range.
    /// </summary>
    public Module GetModuleAtPosition(float position)
    {
        for (var i = 0; i < _modulePositions.Count; i++)
        {
            var module = _modulePositions[i];
            if (position > module.StartPosition && position <= module.EndPosition)
            {
                return module.Stage.Module;
            }
        }

        return null;
    }

    private void OnNextModuleLoaded(ModuleLoader sender, Module moduleLoaded)
    {
        moduleLoaded.InvokeLoaded();
    }

    /// <summary>
    /// Unloads the module before the sender and clears the link. Nothing happens when there is no
    /// such module, or when the request comes from an encounter start and that module does not
    /// allow unloading that way.
    /// </summary>
    private void OnUnloadPreviousModuleRequested(Module sender, bool throughEncounterStarted)
    {
        if (sender == null)
            return;

        if (sender.Previous == null)
            return;

        if (throughEncounterStarted)
        {
            if (!sender.Previous.CanUnloadThroughStartingNextEncounter)
            {
                return;
            }
        }

        StartCoroutine(sender.Previous.Unload());
        sender.Previous = null;
    }

    private readonly WaitForSeconds _switchToNextWait = new WaitForSeconds(0.5f);

    private void OnSwitchToNextModuleRequested(Module sender)
    {
        StartCoroutine(DelayOnSwitchToNextModuleRequested(sender));
    }

    /// <summary>
    /// After 0.5 s, this switches at once if the next stage is loaded, and otherwise polls each
    /// frame in SwitchAsSoonAsLoaded. In both cases the next module is activated before
    /// SwitchToNextModule, and sender.Switched is called afterwards.
    /// </summary>
    private IEnumerator DelayOnSwitchToNextModuleRequested(Module sender)
    {
        yield return _switchToNextWait;
        if (NextStage.IsLoaded)
        {
            NextStage.Module.Activate();
            SwitchToNextModule();
            sender.Switched();
        }
        else
        {
            StartCoroutine(SwitchAsSoonAsLoaded(sender));
        }
    }

    private IEnumerator SwitchAsSoonAsLoaded(Module sender)
    {
        while (!NextStage.IsLoaded)
        {
            yield return null;
        }

        if (NextStage.IsLoaded)
        {
            NextStage.Module.Activate();
            SwitchToNextModule();
        }

        sender.Switched();
    }

    /// <summary>
    /// Advances the chain by one step. NextStage becomes current, the old current becomes its
    /// Previous, the node moves forward, and NextStage becomes the following stage or null.
    /// Handlers are added to the new current module with AddOneTime. On the last stage, only
    /// LevelFinished is subscribed to its switch request.
    /// </summary>
    private void SwitchToNextModule()
    {
        var current = NextStage.Module;
        var oldCurrent = CurrentModule;

        CurrentModule = current;
        CurrentModule.Previous = oldCurrent;
        CurrentStage = NextStage;

        if (_currentLinkedNode == null)
        {
            _currentLinkedNode = _stagesLinkedList.First;
        }
        else
        {
            _currentLinkedNode = _currentLinkedNode.Next;
        }

        NextStage = _currentLinkedNode.Next == null ? null : _currentLinkedNode.Next.Value;

        // ModuleChanged fires before the new subscriptions are made. On the first call from Awake,
        // the old module is null.
        ModuleChanged.Invoke(this, new ModuleChangedArgs(oldCurrent, CurrentModule));

        if (NextStage == null)
        {
            CurrentModule.SwitchToNextModule.AddOneTime(LevelFinished);
            return;
        }

        CurrentModule.LoadNextModule.AddOneTime(OnLoadNextModule);
        CurrentModule.SwitchToNextModule.AddOneTime(OnSwitchToNextModuleRequested);
        CurrentModule.UnloadPreviousModule.AddOneTime(OnUnloadPreviousModuleRequested);
        CurrentModule.Entered.AddOneTime(OnModuleEntered);
    }

    /// <summary>
    /// Frees the module two steps back. In a chain A, B, C, entering C calls the unload handler
    /// with B as sender, which unloads A and clears B.Previous.
    /// </summary>
    private void OnModuleEntered(Module sender)
    {
        if (sender != null && sender.Previous != null && sender.Previous.Previous != null)
        {
            OnUnloadPreviousModuleRequested(sender.Previous, false);
        }
    }

    /// <summary>
    /// Nothing happens once the game is over. Outside deathmatch, as read from the profile rather
    /// than IsDeathmatch, it unlocks the current map point if the world and map exist and then runs
    /// a countdown before winning. In deathmatch it wins immediately.
    /// </summary>
    private void LevelFinished(Module sender)
    {
        if (GameStateWatchman.Instance.gameOver)
        {
            return;
        }

        if (!GameProfileManager.Instance.gameProfile.deathMatchProfile.isDeathMatch)
        {
            var world = GameProfileManager.Instance.gameProfile.GetWorld();
            if (world == null)
            {
                Debug.LogError("Level: current world is null");
            }
            else if (world.map == null)
            {
                Debug.LogError("Level: currentWorld.map is null");
            }
            else
            {
                var mapPoint = world.map.GetCurrentMapPoint();
                if (mapPoint != null)
                {
                    mapPoint.unlocked = true;
                }
            }

            StartCoroutine(LevelFinishedTimeOut());
        }
        else
        {
            GameWon();
        }
    }

    private IEnumerator LevelFinishedTimeOut()
    {
        var timer = OnScreenTimer.Instance;
        var timeout = GameGod.I.LevelTimeout;
        timer.StartTimer(timeout);
        GameGod.I.PlayLevelFinishedEffect();

        yield return new WaitForSeconds(.5f);

        // Because titleID stays 0, the key looked up is always level.congratulations.title.0.
        var titleID = 0;
        timer.ShowTitle(LocalizationDictionary.I.Get(string.Format("level.congratulations.title.{0}", titleID)), timeout);

        // This waits until the on-screen timer, started with LevelTimeout, counts down to zero.
        while (timer.GetCounter() > 0f)
        {
            yield return null;
        }

        GameWon();
    }

    private void GameWon()
    {
        // This is checked again because the game can end during the countdown in
        // LevelFinishedTimeOut.
        if (GameStateWatchman.Instance.gameOver)
        {
            return;
        }

        for(var i = 0; i < Finished.Count; i++)
        {
            Finished[i].Invoke();
        }

        GameStateWatchman.Instance.GameWon();
    }

    private void OnDestroy()
    {
        // Only the current module is cleaned up. Earlier modules rely on being unloaded as play
        // moves on.
        if (CurrentModule == null)
            return;

        CurrentModule.CleanUp();
    }

    private class ModulePosition
    {
        public LevelStage Stage;
        public float StartPosition;
        public float EndPosition;
    }

    /// <summary>
    /// Reads the authored Stages array, not the resolved chain. A SpecificModuleStage adds its one
    /// scene, a RandomModuleStage or subclass adds its whole list, and other stages add nothing.
    /// </summary>
    public SceneField[] GetScenes()
    {
        var scenes = new List<SceneField>();

        foreach (var stage in Stages)
        {
            var specific = stage as SpecificModuleStage;
            if (specific != null)
            {
                scenes.Add(specific.scene);
            }

            var random = stage as RandomModuleStage;
            if (random != null)
            {
                scenes.AddRange(random.SceneNames);
            }
        }

        return scenes.ToArray();
    }

    /// <summary>
    /// Validates every scene returned by GetScenes and returns false in all cases.
    /// </summary>
    public bool ValidateSceneField()
    {
        foreach (var sceneField in GetScenes())
        {
            sceneField.Validate();
        }

        return false;
    }
}
