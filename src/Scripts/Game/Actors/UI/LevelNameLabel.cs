/*
 * Keeps a label showing the scene name, the current stage's module name and, if one is active, the
 * encounter. Each frame, Update compares the stage and encounter with the last ones seen and
 * rebuilds the text only when either has changed.
 */
using UnityEngine;

public class LevelNameLabel : MonoBehaviour
{
    private string startingModule;
    private string currentModule;

    public TMPro.TextMeshProUGUI label;
    private Level currentLevel;
    private LevelStage previousStage;
    private Encounter previousEncounter;

    private void Start()
    {
        currentLevel = FindObjectOfType<Level>();
        startingModule = currentLevel.gameObject.scene.name;
        previousStage = currentLevel.CurrentStage;
        // previousStage is taken here, so the first Update changes the text only if an encounter
        // is already active.
        label.text = startingModule;
    }

    private void Update()
    {
        // These are reference comparisons on the stage and encounter objects.
        bool stageChange = previousStage != currentLevel.CurrentStage;
        
        Encounter encounter = EncounterManager.I.Encounter;
        
        bool encounterChange = previousEncounter != encounter;

        if (stageChange || encounterChange)
        {
            currentModule = currentLevel.CurrentStage.GetModuleName();
            if (encounter != null)
            {
                // For example, this gives "Scene - Module - Encounter", where the last part is
                // whatever the encounter's ToString returns.
                label.text = $"{startingModule} - {currentModule} - {encounter.ToString()}"; 
            }
            else
            {
                label.text = $"{startingModule} - {currentModule}";
            }

            previousStage = currentLevel.CurrentStage;
            previousEncounter = encounter;
        }
    }
}
