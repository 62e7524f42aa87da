/*
 * A random module stage that, once a child module is loaded, adds story-status actions to the
 * level's GameObject and arranges for them to run either when the level finishes or when that
 * module is entered. It also moves old single-value serialized fields into lists. A lone region
 * name moves into RegionNames on save and on load, and a lone scene moves into the inherited
 * SceneNames on load, after which the single field is cleared. Chance, StageOrder, RequiredStory
 * and Conditions are carried as data and are not read by this class's code.
 */
using System.Collections.Generic;
using ClansTools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExternalModuleStage : RandomModuleStage, ISerializationCallbackReceiver
{
    [HideInInspector]
    public SceneField scene;

    [HideInInspector]
    public RegionName RegionName;

    public List<RegionName> RegionNames;

    public StageOrder StageOrder;
    public StoryStatus StoryTag;
    public ApplyStoryStatus ApplyStoryStatus;

    [Range(0, 1)]
    public float Chance;

    public List<StoryStatus> RequiredStory;
    public List<StoryStatus> AppliesStory;

    public List<ExtraModuleCondition> Conditions;

    public override void ProcessLoadedModule(Level level)
    {
        base.ProcessLoadedModule(level);
    }

    public override void ProcessChildLoadedModule(Level level, Module module)
    {
        base.ProcessChildLoadedModule(level, module);

        Debug.Log("ExternalModuleStage.ProcessChildLoadedModule Started");

        // Each action is a component added to the level's GameObject, so it lives with the level.
        // Each stays null when its field gives nothing to apply: StoryTag null, or AppliesStory
        // null or empty.
        SetStoryStatusAction singleStoryStatus = null;
        if (StoryTag != null)
        {
            singleStoryStatus = level.gameObject.AddComponent<SetStoryStatusAction>();
            singleStoryStatus.StoryStatus = StoryTag;
        }

        SetStoryStatusesAction multipleStoryStatuses = null;
        if (AppliesStory != null && AppliesStory.Count > 0)
        {
            multipleStoryStatuses = level.gameObject.AddComponent<SetStoryStatusesAction>();
            multipleStoryStatuses.StoryStatuses.AddRange(AppliesStory);
        }

        switch (ApplyStoryStatus)
        {
            // Finishing actions run from Level.GameWon, which invokes every entry in
            // level.Finished in order.
            case ApplyStoryStatus.OnLevelFinished:

                if (singleStoryStatus != null)
                {
                    level.Finished.Add(singleStoryStatus);
                }

                if (multipleStoryStatuses != null)
                {
                    level.Finished.Add(multipleStoryStatuses);
                }

                break;
            case ApplyStoryStatus.OnEnteringModule:

                if (singleStoryStatus != null)
                {
                    // The module here is the child module passed in, so the action is tied to
                    // entering that specific module.
                    module.ModuleEnteredActions.Add(singleStoryStatus);
                }

                if (multipleStoryStatuses != null)
                {
                    module.ModuleEnteredActions.Add(multipleStoryStatuses);
                }

                break;
        }

        Debug.Log("ExternalModuleStage.ProcessChildLoadedModule Finished");
    }

    /// <summary>
    /// Before Unity serializes, a set RegionName is appended to RegionNames and reset to None, so
    /// only the list is saved. No duplicate check is made here, unlike the scene handling in
    /// OnAfterDeserialize.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (RegionName != RegionName.None)
        {
            if (RegionNames == null)
            {
                RegionNames = new List<RegionName>();
            }

            RegionNames.Add(RegionName);
            RegionName = RegionName.None;
        }
    }

    public void OnAfterDeserialize()
    {
        // After Unity loads the data, a scene with a non-empty name is added to SceneNames, unless
        // it is already there, and then cleared. From then on, random selection only sees the
        // list.
        if (scene != null && !string.IsNullOrEmpty(scene.SceneName))
        {
            if (SceneNames == null)
            {
                SceneNames = new List<SceneField>();
            }

            if (!SceneNames.Contains(scene))
            {
                SceneNames.Add(scene);
            }

            scene = null;
        }

        // The same region move as in OnBeforeSerialize, applied to data that was saved before the
        // list existed.
        if (RegionName != RegionName.None)
        {
            if (RegionNames == null)
            {
                RegionNames = new List<RegionName>();
            }

            RegionNames.Add(RegionName);
            RegionName = RegionName.None;
        }
    }
}
