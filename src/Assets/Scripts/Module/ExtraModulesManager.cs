/*
 * Decides which extra module stages join a level and where. ResolveStages copies the level's
 * stages and, for each extra that passes Fits, inserts it after the first stage, before the last,
 * or at the end. Fits checks the region, story progress, each ExtraModuleCondition and finally a
 * random roll against Chance.
 */
using System.Collections.Generic;
using MCStorage;
using UnityEngine;

/// <summary>A rule an extra module needs met before it joins a level.</summary>
public abstract class ExtraModuleCondition : MonoBehaviour
{
    public abstract bool IsMet(Level level, GameProfile profile);
}

/// <summary>Adds the extra (external) modules that fit a level's region and the story so far to the level's stages.</summary>
public class ExtraModulesManager : MonoBehaviour
{
    public List<ExternalModuleStage> ExtraModules = new List<ExternalModuleStage>();

    public List<LevelStage> ResolveStages(Level level, GameProfile profile)
    {
        var stages = new List<LevelStage>(level.Stages);

        foreach (var extra in ExtraModules)
        {
            if (extra == null || !Fits(extra, level, profile))
            {
                continue;
            }

            switch (extra.StageOrder)
            {
                case StageOrder.AfterStarting:
                    // [A,B,C] becomes [A,X,B,C], and an empty list takes X at 0; a later
                    // AfterStarting extra lands in front of an earlier one.
                    stages.Insert(Mathf.Min(1, stages.Count), extra);
                    break;
                case StageOrder.BeforeFinal:
                    // [A,B,C] becomes [A,B,X,C].
                    stages.Insert(Mathf.Max(0, stages.Count - 1), extra);
                    break;
                default:
                    stages.Add(extra);
                    break;
            }
        }

        return stages;
    }

    private bool Fits(ExternalModuleStage extra, Level level, GameProfile profile)
    {
        if (extra.RegionNames == null || !extra.RegionNames.Contains(level.RegionName))
        {
            return false;
        }

        if (profile != null)
        {
            // An extra whose StoryTag is already recorded is left out; with no profile both story
            // checks are skipped.
            if (extra.StoryTag != null && profile.StoryStatusExists(extra.StoryTag))
            {
                return false;
            }

            if (extra.RequiredStory != null && extra.RequiredStory.Exists(s => !profile.StoryStatusExists(s)))
            {
                return false;
            }
        }

        if (extra.Conditions != null && extra.Conditions.Exists(c => c != null && !c.IsMet(level, profile)))
        {
            return false;
        }

        // Random.value lies in 0..1, so a Chance of 0.25 admits the extra about one time in four,
        // and a Chance of 0 or less never does.
        return Random.value < extra.Chance;
    }
}
