/*
 * Drives a combat encounter from entry to finish. Start builds the list of wave counters, either
 * generated by EncounterWavesDirector or taken from a random WavesDatas entry. Start also hooks
 * the trigger boundaries, so that entering them calls OnEnteredEncounter. OnEncounterStarted
 * raises the walls, subscribes to the failure and success condition lists, and calls the first
 * wave. WaveFinished then calls each following wave through the linked list until the last one
 * ends, when OnAllWavesFinished decides whether the encounter succeeds now or waits for the
 * remaining enemies. OnSuccess runs the success handlers and then OnEncounterFinished, which
 * lowers the walls and raises the Finished events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;


public class Encounter : MonoBehaviour, IHaveEventHub<Encounter, IEventHubArgument<EncounterEvents>, EncounterEvents>, ISerializationCallbackReceiver
{
    public String Title;
    /// <summary>
    /// OnFailure is reached only once every entry has finished, because each finished condition is
    /// removed from this list.
    /// </summary>
    public List<ModuleCondition> FailureConditions = new List<ModuleCondition>();
    /// <summary>
    /// Entries are removed as they finish; success needs the list empty, plus every enemy killed
    /// when RequireAllEnemiesDeadForSuccess is set.
    /// </summary>
    public List<ModuleCondition> SuccessConditions = new List<ModuleCondition>();
    [HideInInspector]
    public EncounterWavesData WavesData;
    /// <summary>
    /// Hand-made wave sets; when generation is off or returns nothing, Start picks one at random.
    /// </summary>
    public List<EncounterWavesData> WavesDatas;
    public Boolean ActivateOnTriggerEnter = true;
    /// <summary>
    /// When set, Start makes sure the parent module waits for this encounter through an
    /// EncounterFinishedCondition.
    /// </summary>
    public Boolean FinishingEncounterIsAModuleContidion = true;
    public Boolean GenerateEncounter = true;
    public Boolean RequireAllEnemiesDeadForSuccess = true;
    public Boolean ShowYeah = true;
    public Boolean TurnOffBoundariesAfterFinish = true;
    public ProCamera2DTriggerBoundaries Boundaries;

    public GenericEvent<Encounter> Finished = new GenericEvent<Encounter> ();
    public GenericEvent<Encounter> Started = new GenericEvent<Encounter> ();

    protected Boolean _isFinished;
    protected Boolean _isStarted;
    /// <summary>
    /// Set to 1 on start and raised by one for each wave that finishes while another wave follows
    /// it.
    /// </summary>
    protected Int32 _waveCounter;
    /// <summary>
    /// Wave order used by WaveFinished to find the next wave; it stays null when there are no waves
    /// to run.
    /// </summary>
    protected LinkedList<EncounterWaveCounter> _waves;
    protected List<EncounterWaveCounter> _waveCounters = new List<EncounterWaveCounter>();
    /// <summary>
    /// Wave being run, set before the wave is called so that subclass overrides can read it.
    /// </summary>
    protected EncounterWaveCounter _currentWave;
    /// <summary>
    /// Created lazily and reused, so that OnAllWavesFinished cannot add a second condition.
    /// </summary>
    protected AllEnemiesKilledCondition _allKilled;

    public EventHub<Encounter, IEventHubArgument<EncounterEvents>, EncounterEvents> EventHub { get; protected set; }

    public Boolean IsFinished
    {
        get
        {
            return _isFinished;
        }
    }

    public Boolean IsStarted
    {
        get
        {
            return _isStarted;
        }
    }

    public EncounterWaveCounter CurrentWave
    {
        get { return _currentWave; }
    }

    public virtual String GetWaveFinishedText()
    {
        return String.Empty;
    }

    /// <summary>
    /// Enemy totals for the chosen waves, filled in Start by EncounterWavesData.CalculateCounts.
    /// </summary>
    public List<EncounterWaveEnemyCount> Counts
    {
        get;
        protected set;
    }

    public Int32 WavesCount
    {
        get
        {
            return _waves.Count;
        }
    }

    public virtual void OnBeforeSerialize()
    {
    }

    public virtual Boolean IsReportingWaveFinished()
    {
        return false;
    }

    public Int32 GetWaveNumber()
    {
        return _waveCounter;
    }

    /// <summary>
    /// Example: with 3 waves, after the first finishes _waveCounter is 2, giving about 0.67; at
    /// start it is already 1/3.
    /// </summary>
    public virtual float GetProgress()
    {
        return ((GetWaveNumber() * 1f) / WavesCount);
    }

    /// <summary>
    /// Moves a value in the single WavesData field into the WavesDatas list and clears the field;
    /// if the list already holds it, the field is left set.
    /// </summary>
    public virtual void OnAfterDeserialize()
    {
        if(WavesData != null)
        {
            if(WavesDatas.Contains(WavesData))
            {
                return;
            }
            WavesDatas.Add(WavesData);
            WavesData = null;
        }
    }

    protected virtual void Awake()
    {
        if (EventHub == null)
        {
            // The hub is created only if none exists yet; OnDestroy clears it.
            EventHub = new EventHub<Encounter, IEventHubArgument<EncounterEvents>, EncounterEvents>(new EncounterEventsComparer());
        }
        EncounterManager.I.Register(this);
    }

    /// <summary>
    /// Adds an EncounterFinishedCondition for this encounter to the module's switch conditions
    /// unless one already points here, so there is never a duplicate.
    /// </summary>
    void EnsureEncounterIsACondition(Module module)
    {
        if(module == null)
        {
            Debug.LogErrorFormat("Encounter {0} is not part of any module.", gameObject.name);
            return;
        }
        IList<ModuleCondition> modInCons = module.SwitchToNextConditions;
        Boolean oKtoAddCondition = false;
        for (Int32 i = 0; i < modInCons.Count; i++)
        {
            EncounterFinishedCondition er = modInCons[i] as EncounterFinishedCondition;
            if(er != null && er.Encounter == this)
            {
                oKtoAddCondition = true;
                break;
            }
        }
        if(!oKtoAddCondition)
        {
            EncounterFinishedCondition er = module.gameObject.AddComponent<EncounterFinishedCondition>();
            er.Encounter = this;
            module.AddSwitchToNextConditions(er);
        }
    }

    public virtual Boolean CanEnterBerserkMode()
    {
        return true;
    }

    protected virtual void Start()
    {
        Transform myTransform = transform;
        Module parentModule = myTransform.root.GetComponent<Module>();
        if (parentModule != null)
        {
            // Only logs a warning; the encounter is still built when it lies past the module's x
            // extent.
            if (myTransform.position.x > parentModule.transform.position.x + parentModule.Length)
            {
                Debug.LogErrorFormat("Encounter possibly beyond the module it was defined for: Module:{0}, Encounter:{1}", parentModule.name, gameObject.name);
            }
        }


        Boolean counted = false;

        Level level = GameGod.I.Level;
        if (GenerateEncounter)
        {
            // The director is told whether this is a time or defend encounter and where the module
            // sits in the level, so the generated waves can depend on these.
            EncounterWave[] waves = EncounterWavesDirector.I.GetWaves(GameGod.I.BalancingData, level.RegionName, level.IsLast(parentModule), this is TimeEncounter, this is DefendEncounter, level.IndexOf(parentModule), level.ModulesCount());
            if (waves != null)
            {
                for (Int32 i = 0; i < waves.Length; i++)
                {
                    // Generated waves each give one counter; the Repeat value is used only in the
                    // hand-made path below.
                    this._waveCounters.Add(waves[i].GetCounter());
                }
                Counts = new List<EncounterWaveEnemyCount>();

                EncounterWavesData.CalculateCounts(Counts, waves, GameGod.I.BalancingData, level.RegionName);

                _waves = new LinkedList<EncounterWaveCounter>(this._waveCounters);
                counted = true;
            }
        }

        // Fallback used when generation is off or the director returned null.
        if (!counted)
        {
            if (WavesDatas.Count > 0)
            {
                WavesData = WavesDatas.RandomElement();
                Counts = new List<EncounterWaveEnemyCount>();
                EncounterWavesData.CalculateCounts(Counts, WavesData.Waves, GameGod.I.BalancingData, level.RegionName);

                foreach (var wave in WavesData.Waves)
                {
                    // Example: a wave with Repeat 3 adds three counters to the sequence, one after
                    // another.
                    for (Int32 i = 0; i < wave.Repeat; i++)
                    {
                        this._waveCounters.Add(wave.GetCounter());
                    }
                }
                _waves = new LinkedList<EncounterWaveCounter>(this._waveCounters);
            }
            else
            {
                // With no waves, OnEncounterStarted goes straight to OnAllWavesFinished.
                _waves = null;
                Counts = new List<EncounterWaveEnemyCount>();
            }
        }

        if (ActivateOnTriggerEnter)
        {
            // Entering the boundaries starts the encounter; Boundaries must be set when
            // ActivateOnTriggerEnter is on.
            Boundaries.OnEnteredTrigger = EnteredTrigger;
        }
        if (FinishingEncounterIsAModuleContidion)
        {
            EnsureEncounterIsACondition(parentModule);
        }
        if (!String.IsNullOrEmpty(Title))
        {
            LocalizationDictionary.I.RequestCharacters(Title);
        }
    }

    public override string ToString()
    {
        return string.Format("{0} - {1}", gameObject.name, WavesData != null ? WavesData.name : "Generated");
    }

    protected void EnteredTrigger()
    {
        OnEnteredEncounter();
    }

    public void ActivateEncounter()
    {
        OnEnteredEncounter();
    }

    /// <summary>
    /// Acts only while the encounter is running; it detaches and stops the current wave but does
    /// not mark the encounter finished.
    /// </summary>
    public void StopEncounter()
    {
        if(!_isStarted)
        {
            return;
        }
        if(IsFinished)
        {
            return;
        }

        if(_currentWave != null)
        {
            _currentWave.Finished.Remove(WaveFinished);
            _currentWave.Stop();
        }

    }

    protected virtual void _callWaveInternal(EncounterWaveCounter wave, Boolean countdown)
    {
        wave.Call(countdown, null);
    }

    /// <summary>
    /// The one-time WaveFinished handler is attached after the wave has been called.
    /// </summary>
    protected void CallWave(EncounterWaveCounter wave, Boolean countdown)
    {
        _currentWave = wave;

        _callWaveInternal(wave, countdown);

        wave.Finished.AddOneTime(WaveFinished);
    }

    protected virtual void OnEncounterFinished()
    {
        // The boundaries are switched off even if the early return below is taken.
        if(TurnOffBoundariesAfterFinish && Boundaries != null)
        {
            Boundaries.Toggle(false);
        }

        // Without GameGod or its walls manager, the encounter is not marked finished and the
        // Finished events are not raised.
        if (GameGod.I == null || GameGod.I.EncounterWallsManager == null)
        {
            return;
        }

        GameGod.I.EncounterWallsManager.Off();
        _isFinished = true;
        Finished.Invoke(this);

        // Counts finished encounters toward the next dwarf appearance, but only once the player
        // has the Met_DwarfGlory story status.
        MCStorage.GameProfile gp = GameProfileManager.Instance.gameProfile;
        if (gp.storyStatuses.Contains("Met_DwarfGlory"))
        {
            gp.encountersFinishedDwarfCounter++;
        }
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Finished));
    }

    /// <summary>
    /// Only raised when another wave follows, so the last wave never raises WaveFinished.
    /// </summary>
    protected virtual void OnWaveFinished()
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished));
        // The number passed is the one before the increment: the first wave finishing raises
        // WaveFinished1.
        WaveFinishedNumber(_waveCounter);

        _waveCounter++;
    }

    /// <summary>
    /// Values outside 1 to 20 raise no numbered event.
    /// </summary>
    void WaveFinishedNumber(Int32 waveCounter)
    {
        switch (waveCounter)
        {
            case 1: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished1)); break;
            case 2: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished2)); break;
            case 3: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished3)); break;
            case 4: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished4)); break;
            case 5: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished5)); break;
            case 6: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished6)); break;
            case 7: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished7)); break;
            case 8: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished8)); break;
            case 9: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished9)); break;
            case 10: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished10)); break;
            case 11: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished11)); break;
            case 12: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished12)); break;
            case 13: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished13)); break;
            case 14: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished14)); break;
            case 15: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished15)); break;
            case 16: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished16)); break;
            case 17: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished17)); break;
            case 18: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished18)); break;
            case 19: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished19)); break;
            case 20: EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.WaveFinished20)); break;

            default: break;
        }
    }

    protected virtual void WaveFinished(EncounterWaveCounter wave)
    {
        // A wave that is not in the sequence is ignored.
        var node = _waves.Find(wave);

        if(node != null)
        {
            if(node.Next != null && node.Next.Value != null)
            {
                // The countdown is requested only when the wave being called is not the last.
                // Example: with waves A, B, C, B is called with a countdown and C without one.
                Boolean countDown = node.Next.Next != null;
                OnWaveFinished();
                CallWave(node.Next.Value, countDown);
            }
            else
            {
                OnAllWavesFinished();
            }
        }
    }

    protected virtual void OnAllWavesFinished()
    {
        if (RequireAllEnemiesDeadForSuccess)
        {
            // Returns when the kill condition already exists, so repeated calls add no second
            // condition.
            if (_allKilled != null)
            {
                return;
            }
            _allKilled = gameObject.AddComponent<AllEnemiesKilledCondition>();
            _allKilled.DelayChecking = -1.0f;
            _allKilled.FinishEventDelay = 0.0f;
            // Succeeds at once only when no enemies remain and no success condition is pending;
            // otherwise SuccessConditionFinished is called when the condition finishes.
            if (_allKilled.Check() && SuccessConditions.Count == 0)
            {
                OnSuccess();
            }
            else
            {
                SubscribeToCondition(_allKilled, SuccessConditionFinished);
            }
        }
        else
        {
            OnSuccess();
        }
    }

    protected virtual void HandleSuccess()
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Success));
    }

    protected virtual void HandlePerfectSuccess()
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.PerfectSuccess));
    }

    protected void OnSuccess()
    {
        // WaveFinished is detached before Stop so that this wave cannot call any further wave.
        if(_currentWave != null)
        {
            _currentWave.Finished.Remove(WaveFinished);
            _currentWave.Stop();
        }

        // A subclass decides which of the two is used; the base WasPerfect always returns false.
        if (WasPerfect())
        {
            HandlePerfectSuccess();
        }
        else
        {
            HandleSuccess();
        }

        if(RecorderAdder.Exist)
        {
            RecorderAdder.I.Save();
        }
        OnEncounterFinished();
    }

    protected virtual Boolean WasPerfect()
    {
        return false;
    }

    /// <summary>
    /// Marks the encounter finished and raises Failure, but does not lower the walls or raise the
    /// Finished event.
    /// </summary>
    protected void OnFailure()
    {
        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Failure));
        _isFinished = true;
    }

    protected virtual Boolean CanMeetDwarf()
    {
        return true;
    }

    protected virtual void OnEncounterStarted()
    {
        GameGod.I.EncounterWallsManager.On(this);
        // Starts at 1, which GetProgress and the numbered wave events depend on.
        _waveCounter = 1;

        _isStarted = true;
        _isFinished = false;

        UIGod.I.MoveForwardArrow.SetActive(false); 

        EventHub.Invoke(this, new EncounterEventArgs(EncounterEvents.Started));
        Started.Invoke(this);

        // Conditions that have already finished call their handler at once during subscription.
        SubscribeToConditions(FailureConditions, FailureConditionFinished);
        SubscribeToConditions(SuccessConditions, SuccessConditionFinished);

        if(_waves != null && _waves.Count > 0)
        {
            MCStorage.GameProfile gp = GameProfileManager.Instance.gameProfile;
            if (gp.storyStatuses.Contains("Met_DwarfGlory") && CanMeetDwarf())
            {
                // Once more encounters have been finished than a random value from
                // GloryDwarfFrequency, a random wave gets the dwarf, and the counter is reset when
                // that wave finishes.
                if (gp.encountersFinishedDwarfCounter > GameGod.I.BalancingData.GloryDwarfFrequency.RandomValue)
                {
                    EncounterWaveCounter xx = _waveCounters.RandomElement();
                    xx.AddDwarf();
                    xx.Finished.AddOneTime(_resetDwarfCounter);
                }
            }

            // The countdown is requested only when a second wave exists.
            Boolean count = _waves.First.Next != null;

            CallWave(_waves.First.Value, count);

        }
        else
        {
            // With no waves, the encounter succeeds at once or waits for the conditions.
            OnAllWavesFinished();
        }
    }

    void _resetDwarfCounter(EncounterWaveCounter counter)
    {
        MCStorage.GameProfile gp = GameProfileManager.Instance.gameProfile;
        gp.encountersFinishedDwarfCounter = 0;
    }

    /// <summary>
    /// Entry point for the trigger and for ActivateEncounter; once started, further calls do
    /// nothing.
    /// </summary>
    public void OnEnteredEncounter()
    {
        if (_isStarted)
        {
            return;
        }
        
        OnEncounterStarted();
    }

    void UnSubscribeFromConditions(List<ModuleCondition> list, Action<ModuleCondition> handler)
    {
        for (Int32 i = 0; i < list.Count; i++)
        {
            ModuleCondition condition = list[i];
            condition.Finished.Remove(handler);
        }
    }

    void SubscribeToConditions(List<ModuleCondition> list, Action<ModuleCondition> handler)
    {
        for (Int32 i = 0; i < list.Count; i++)
        {
            ModuleCondition condition = list[i];
            SubscribeToCondition(condition, handler);
        }
    }

    /// <summary>
    /// A condition that is already finished calls the handler at once, in this same call; otherwise
    /// the handler is attached once to its Finished event.
    /// </summary>
    protected void SubscribeToCondition(ModuleCondition conditon, Action<ModuleCondition> handler)
    {
        if (conditon.IsFinished)
        {
            handler(conditon);
        }
        else
        {
            conditon.Finished.AddOneTime(handler);
        }
    }

    void FailureConditionFinished(ModuleCondition condition)
    {
        if (condition != null)
        {
            FailureConditions.Remove(condition);
        }

        if (FailureConditions.Count == 0)
        {
            OnFailure();
        }
    }

    /// <summary>
    /// The kill condition is not in SuccessConditions, so when it finishes, Remove changes nothing
    /// and the count check below runs again.
    /// </summary>
    protected void SuccessConditionFinished(ModuleCondition condition)
    {
        if (condition != null)
        {
            SuccessConditions.Remove(condition);
        }

        if (SuccessConditions.Count == 0)
        {
            if (RequireAllEnemiesDeadForSuccess)
            {
                if (_allKilled == null)
                {
                    _allKilled = gameObject.AddComponent<AllEnemiesKilledCondition>();
                    _allKilled.DelayChecking = -1.0f;
                    _allKilled.FinishEventDelay = 0.0f;
                }

                if (_allKilled.Check())
                {
                    OnSuccess();
                }
                else
                {
                    // A finished kill condition would call this handler again at once when
                    // resubscribed, so a fresh one is created while enemies still remain.
                    if(_allKilled.IsFinished)
                    {
                        _allKilled = gameObject.AddComponent<AllEnemiesKilledCondition>();
                        _allKilled.DelayChecking = -1.0f;
                        _allKilled.FinishEventDelay = 0.0f;
                    }
                    SubscribeToCondition(_allKilled, SuccessConditionFinished);
                }
            }
            else
            {
                OnSuccess();
            }
        }
    }

    /// <summary>
    /// Stops the running wave, detaches the condition handlers and clears the hub so that nothing
    /// calls back into a destroyed encounter.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(_currentWave != null)
        {
            _currentWave.Stop();
        }

        UnSubscribeFromConditions(FailureConditions, FailureConditionFinished);
        UnSubscribeFromConditions(SuccessConditions, SuccessConditionFinished);
        EventHub.Clear();
    }
}
