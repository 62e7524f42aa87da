/*
 * Once a child stage's module has loaded, this finds the first encounter-finished switch condition
 * on that module and pushes this stage's wave data into its encounter. It also pushes an optional
 * title. The base class runs first, so the story-status actions are attached before the encounter
 * is touched. The encounter that was found is kept in _encounter for subclasses that hook its
 * events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EncounterExternalModuleStage : ExternalModuleStage
{
    public List<EncounterWavesData> WavesDatas;

    public string TitleOverride;

    protected Encounter _encounter;
    
    public override void ProcessChildLoadedModule(Level level, Module module)
    {
        base.ProcessChildLoadedModule(level, module);

        Debug.Log("EncounterExternalModuleStage.ProcessChildLoadedModule Started");

        if (module == null)
        {
            Debug.LogErrorFormat("EncounterExternalModuleStage.ProcessChildLoadedModule module is null. {0}", SceneManager.GetActiveScene().name);
            return;
        }

        // List.Find returns the first condition that matches FindEncounterCondition, or null if
        // none matches, and that null case is logged and ends processing.
        var encounterFinished = module.SwitchToNextConditions.Find(FindEncounterCondition);

        if (encounterFinished == null)
        {
            Debug.LogErrorFormat("EncounterExternalModuleStage.ProcessChildLoadedModule condition have not found EncounterFinishedCondition in the SwitchToNextConditions. {0} - {1}", SceneManager.GetActiveScene().name, module.name);
            return;
        }

        _encounter = (encounterFinished as EncounterFinishedCondition).Encounter;
        _encounter.WavesDatas = WavesDatas;

        // An empty or null TitleOverride leaves the encounter's own title unchanged.
        if (!string.IsNullOrEmpty(TitleOverride))
        {
            _encounter.Title = TitleOverride;
            LocalizationDictionary.I.RequestCharacters(TitleOverride);
        }

        Debug.Log("EncounterExternalModuleStage.ProcessChildLoadedModule Finished");
    }

    /// <summary>
    /// This is the predicate for List.Find. It is true only for conditions that are an
    /// EncounterFinishedCondition or derive from one.
    /// </summary>
    protected static bool FindEncounterCondition(ModuleCondition condition)
    {
        var encounterFinished = condition as EncounterFinishedCondition;
        return encounterFinished != null;
    }
}
