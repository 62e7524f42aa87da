/*
 * Runs the lifecycle of one level segment. PreActivate can show it for five frames and hide it
 * again, and Activate adds a camera-tracking DistanceCondition whose first finish marks the module
 * as entered. Entry runs the entered actions and starts listening to three condition lists. Each
 * finished condition is removed from its list, and emptying a list raises LoadNextModule,
 * SwitchToNextModule or UnloadPreviousModule. Update checks those lists for stuck conditions every
 * 10 seconds after entry. CleanUp clears the events and lists and walks back through the Previous
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
public class Module : MonoBehaviour
{
    public ModuleMovementType MovementType;
    public PhaseEncounter[] PhaseEncounters;
    public float Length;
    public List<ModuleCondition> LoadNextConditions = new List<ModuleCondition>();
    public List<ModuleCondition> SwitchToNextConditions = new List<ModuleCondition>();
    public List<ModuleCondition> UnloadPreviousConditions = new List<ModuleCondition>();

    public List<EventAction> LoadNextActions = new List<EventAction>();
    public List<EventAction> SwitchToNextActions = new List<EventAction>();
    public List<EventAction> ModuleEnteredActions = new List<EventAction>();
    public List<EventAction> UnloadActions = new List<EventAction>();
    public List<EventAction> ModuleLoadedActions = new List<EventAction>();

    private Scene _scene;
    /// <summary>
    /// Only Activate sets this, after which PreActivate does nothing.
    /// </summary>
    private bool _activated;
    /// <summary>
    /// Stops ClearEvents from running twice on one module or looping through the Previous chain;
    /// PreActivate sets it back to false.
    /// </summary>
    private bool _cleanedUp;

    public GenericEvent<Module> LoadNextModule = new GenericEvent<Module>();
    public GenericEvent<Module> SwitchToNextModule = new GenericEvent<Module>();
    public GenericEvent<Module, bool> UnloadPreviousModule = new GenericEvent<Module, bool>();
    public GenericEvent<Module> Entered = new GenericEvent<Module>();

    public bool CanUnloadThroughStartingNextEncounter = true;

    public Encounter Encounter { get; set; }
    public Module Previous { get; set; }

    public void Load()
    {
        // nothing to do
    }

    /// <summary>
    /// Spreads teardown over frames. With 3 children this is 1 yield before the unload actions, 3
    /// while hiding, 1 between passes and 3 while destroying, so 8 frames before the module object
    /// itself is destroyed.
    /// </summary>
    public IEnumerator Unload()
    {
        yield return null;

        CallModuleActions(UnloadActions);

        var moduleTransform = transform;
        List<Transform> destroyList = new();
        foreach (Transform t in moduleTransform)
        {
            yield return null;
            // Unity's overloaded null check skips a child destroyed during an earlier yield.
            if (t != null && t.gameObject != null)
            {
                // Children are hidden at once in the first pass, while their destruction is spread
                // over the frames of the second pass.
                t.gameObject.SetActive(false);
                destroyList.Add(t);
            }
        }

        yield return null;
        foreach (Transform t in destroyList)
        {
            yield return null;
            Destroy(t.gameObject);
        }

        destroyList.Clear();
        Destroy(gameObject);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Shows the object for five frames and then hides it again; once Activate has run, it exits at
    /// once.
    /// </summary>
    public IEnumerator PreActivate()
    {
        if (_activated)
        {
            yield break;
        }

        _cleanedUp = false;
        gameObject.SetActive(true);
        for (int i = 0; i < 5; i++)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// A trigger distance of 0 with camera tracking means entry is detected when the camera reaches
    /// the module; OnModuleEntered runs once, on the first finish.
    /// </summary>
    public void Activate()
    {
        _activated = true;

        gameObject.SetActive(true);

        PlayerEnteredThisModule = false;

        DistanceCondition distanceCondition = gameObject.AddComponent<DistanceCondition>();
        distanceCondition.TriggerDistance = 0.0f;
        distanceCondition.TrackCamera = true;

        distanceCondition.Finished.AddOneTime(OnModuleEntered);
    }

    public bool PlayerEnteredThisModule { get; private set; }

    /// <summary>
    /// Subscribes right away, while the conditions already in the lists are only subscribed when
    /// the module is entered.
    /// </summary>
    public void AddSwitchToNextConditions(ModuleCondition condition)
    {
        SwitchToNextConditions.Add(condition);
        condition.Finished.AddOneTime(RequestSwitchToNextModule);
    }

    /// <summary>
    /// Scratch list shared by SubscribeToCondition and CheckConditionsHealth; each clears it before
    /// use.
    /// </summary>
    private List<ModuleCondition> _removeList = new();

    /// <summary>
    /// Conditions that are already finished are handled directly instead of waiting on Finished.
    /// They are collected first because the handlers remove items from the list being walked, which
    /// would shift its indices.
    /// </summary>
    private void SubscribeToCondition(List<ModuleCondition> list, System.Action<ModuleCondition> handler)
    {
        _removeList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            ModuleCondition condition = list[i];

            if (condition.IsFinished)
            {
                _removeList.Add(condition);
            }
            else
            {
                list[i].Finished.AddOneTime(handler);
            }
        }

        for (int i = 0; i < _removeList.Count; i++)
        {
            handler(_removeList[i]);
        }
    }

    /// <summary>
    /// With two conditions, the first finish leaves a count of 1 and does nothing; the second
    /// leaves 0 and runs the actions, then the event. A list that is empty at entry never calls
    /// this.
    /// </summary>
    private void LoadNextConditionFinished(ModuleCondition condition)
    {
        LoadNextConditions.Remove(condition);

        if (LoadNextConditions.Count == 0)
        {
            CallModuleActions(LoadNextActions);
            LoadNextModule.Invoke(this);
        }
    }

    /// <summary>
    /// SwitchToNextActions do not run here; they run later, when Switched is called.
    /// </summary>
    private void RequestSwitchToNextModule(ModuleCondition condition)
    {
        SwitchToNextConditions.Remove(condition);

        if (SwitchToNextConditions.Count == 0)
        {
            SwitchToNextModule.Invoke(this);
        }
    }

    public void Switched()
    {
        CallModuleActions(SwitchToNextActions);
    }

    private void CallModuleActions(List<EventAction> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Invoke(null);
        }
    }

    /// <summary>
    /// The false argument marks an unload caused by conditions, while OnEncounterStarted passes
    /// true.
    /// </summary>
    private void UnloadPreviousConditionFinished(ModuleCondition condition)
    {
        UnloadPreviousConditions.Remove(condition);

        if (UnloadPreviousConditions.Count == 0)
        {
            UnloadPreviousModule.Invoke(this, false);
        }
    }

    /// <summary>
    /// Entered is raised before the flag is set, so its listeners still see PlayerEnteredThisModule
    /// as false.
    /// </summary>
    private void OnModuleEntered(ModuleCondition condition)
    {
        Entered.Invoke(this);

        PlayerEnteredThisModule = true;

        CallModuleActions(ModuleEnteredActions);

        if (Encounter != null)
        {
            Encounter.Started.AddOneTime(OnEncounterStarted);
        }

        SubscribeToCondition(LoadNextConditions, LoadNextConditionFinished);
        SubscribeToCondition(SwitchToNextConditions, RequestSwitchToNextModule);
        SubscribeToCondition(UnloadPreviousConditions, UnloadPreviousConditionFinished);
    }

    /// <summary>
    /// Unloads the previous module only if no unload conditions remain when the encounter starts.
    /// </summary>
    private void OnEncounterStarted(Encounter encounter)
    {
        if (UnloadPreviousConditions.Count == 0)
        {
            UnloadPreviousModule.Invoke(this, true);
        }
    }

    public void InvokeLoaded()
    {
        CallModuleActions(ModuleLoadedActions);
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Counts down in seconds and only starts once the player has entered.
    /// </summary>
    private float _periodicConditionsHealthCheckTimer = 10.0f;

    private void PeriodicCheckConditionsHealth(float deltaTime)
    {
        if (!PlayerEnteredThisModule)
        {
            return;
        }

        _periodicConditionsHealthCheckTimer -= deltaTime;
        if (_periodicConditionsHealthCheckTimer > 0.0f)
        {
            return;
        }

        // Adding instead of assigning carries the overshoot, so a timer at -0.3 becomes 9.7.
        _periodicConditionsHealthCheckTimer += 10.0f;

        CheckConditionsHealth(LoadNextConditions, LoadNextConditionFinished);
        CheckConditionsHealth(SwitchToNextConditions, RequestSwitchToNextModule);
        CheckConditionsHealth(UnloadPreviousConditions, UnloadPreviousConditionFinished);
    }

    private void CheckConditionsHealth(List<ModuleCondition> list, System.Action<ModuleCondition> handler)
    {
        _removeList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            ModuleCondition condition = list[i];

            // A finished condition with no finish delay is treated as stuck and passed to the
            // handler directly; every other condition runs its own CheckHealth.
            if (condition.IsFinished && condition.FinishEventDelay == 0.0f)
            {
                Debug.LogWarningFormat("Module.CheckConditionsHealth already Finished condition had to be removed : {0}", condition.Name);
                _removeList.Add(condition);
            }
            else
            {
                condition.CheckHealth();
            }
        }

        for (int i = 0; i < _removeList.Count; i++)
        {
            handler(_removeList[i]);
        }
    }

    private void Update()
    {
        PeriodicCheckConditionsHealth(Time.deltaTime);
    }

    public void CleanUp()
    {
        ClearEvents(this);
    }

    private void ClearEvents(Module module)
    {
        if (module == null)
            return;
        if (module._cleanedUp)
            return;

        module._cleanedUp = true;
        module.LoadNextModule.Clear();
        module.SwitchToNextModule.Clear();
        module.UnloadPreviousModule.Clear();
        module.Entered.Clear();
        module.LoadNextConditions.Clear();
        module.SwitchToNextConditions.Clear();
        module.UnloadPreviousConditions.Clear();
        module.SwitchToNextActions.Clear();
        module.ModuleEnteredActions.Clear();
        module.UnloadActions.Clear();

        // Recurses back along the chain, so each link is cleared once, and the link is dropped
        // afterwards.
        if (module.Previous != null && !module.Previous._cleanedUp)
        {
            ClearEvents(module.Previous);
        }

        module.Previous = null;
    }
}
