/*
 * Tracks an actor's level and experience against a LevelingData table, and applies the Spine
 * attachment changes of each level it reaches to a skeleton. Init must run first with the
 * animation, because GainedLevel writes to that skeleton; Init also applies level 0. AddExp,
 * ForceLevelUp and InstantMaxExp move the level forward through GainedLevel, which fires LevelUp.
 * AddExp and UseExp report through GainedExp. Experience thresholds are recomputed on each call
 * from the current viking player count and the region's leveling scale.
 */
using System;
using GameAnalyticsSDK;
using Spine.Unity;
using UnityEngine;

[Serializable]
public class LevelManager
{
    public LevelingData LevelingData;

    public int CurrentLevel;

    public GenericEvent<LevelManager> GainedExp = new GenericEvent<LevelManager>();

    public GenericEvent<LevelDefinition> LevelUp = new GenericEvent<LevelDefinition>();
    public int Exp { get; private set; }
    public int RequiredExp { get; private set; }

    private SkeletonAnimation _animation;

    public void Init(SkeletonAnimation animation)
    {
        // A second Init call is ignored once an animation is set, so the level 0 effects are
        // applied only once.
        if(_animation != null)
        {
            return;
        }

        _animation = animation;
        CurrentLevel = 0;
        GainedLevel(CurrentLevel);
    }

    /// <summary>
    /// Returns 1 when lvl is an entry of the table, after firing LevelUp and applying that entry's
    /// attachment changes, and 0 otherwise. Callers add the result to CurrentLevel, so the level
    /// does not move past the end of the table.
    /// </summary>
    private int GainedLevel(int lvl)
    {
        if(LevelingData == null)
        {
            RequiredExp = 0;
            return 0;
        }
        if (LevelingData.Count > lvl)
        {
            var levelDefinition = LevelingData[lvl];
            LevelUp.Invoke(levelDefinition);

            for(int i = 0; i < levelDefinition.OnLevelGained.Count; i++)
            {
                AttachmentChangeDefinition change = levelDefinition.OnLevelGained[i];
                // Any action other than ENABLE clears the slot by setting a null attachment.
                if (change.Action == AttachmentChngeAction.ENABLE)
                {
                    _animation.skeleton.SetAttachment(change.SlotName, change.AttachmentName);
                }
                else
                {
                    _animation.skeleton.SetAttachment(change.SlotName, null);
                }
            }

            return 1;
        }
        return 0;
    }

    public void ForceLevelUp()
    {
        // Discards any stored experience rather than carrying it into the new level.
        Exp = 0;

        CurrentLevel += GainedLevel(CurrentLevel + 1);
    }

    public void InstantMaxExp()
    {
        while (!IsMaxLevel())
        {
           ForceLevelUp();
        }

        // Once at max level, this adds exactly the current level's requirement, so Exp matches the
        // full amount for that level.
        int playerCount = GameplayPlayersManager.Instance.VikingPlayers.Count;
        float scale = GameGod.I.BalancingData.GetVikingLevelingScale(GameGod.I.Level.RegionName);

        AddExp(LevelingData[CurrentLevel].GetExpNeededToGainNextLevel(playerCount, scale));
    }


    public bool AddExp(int exp)
    {
        int playerCount = GameplayPlayersManager.Instance.VikingPlayers.Count;
        float scale = GameGod.I.BalancingData.GetVikingLevelingScale(GameGod.I.Level.RegionName);

        // Experience is added even when there is no table, before the null check returns false.
        Exp += exp;
        if (LevelingData == null)
        {
            return false;
        }

        int requiredExp = LevelingData[CurrentLevel].GetExpNeededToGainNextLevel(playerCount, scale);
        RequiredExp = requiredExp;
        // A zero requirement ends the call here, so no level gain, RequiredExp update or GainedExp
        // event happens.
        if (requiredExp == 0)
        {
            return false;
        }
        // At most one level is gained per call. With a requirement of 100 and Exp of 80, adding
        // 150 gives 230, then 130 after the level-up, and the surplus stays for later calls.
        if (Exp >= requiredExp && CurrentLevel < LevelingData.MaxLevel)
        {
            Exp -= requiredExp;
            CurrentLevel += GainedLevel(CurrentLevel + 1);
        }

        if (LevelingData.Count >= CurrentLevel)
        {
            RequiredExp = LevelingData[CurrentLevel].GetExpNeededToGainNextLevel(playerCount, scale);
        }
        else
        {
            RequiredExp = 0;
        }

        GainedExp.Invoke(this);

        // requiredExp still holds the requirement of the level before any gain in this call, not
        // the one just recomputed.
        if (Exp >= requiredExp && IsMaxLevel())
        {
            return true;
        }
        return false;
    }

    public bool IsMaxLevel()
    {
        return CurrentLevel >= LevelingData.MaxLevel;
    }

    public void UseExp()
    {
        Exp = 0;
        GainedExp.Invoke(this);
    }

    public int MaxExp()
    {
        int playerCount = GameplayPlayersManager.Instance.VikingPlayers.Count;
        float scale = GameGod.I.BalancingData.GetVikingLevelingScale(GameGod.I.Level.RegionName);

        int ret = 0;
        // Sums the requirement of every table entry, including the last one.
        for (int i = 0; i < LevelingData.Count; i++)
        {
            ret += LevelingData[i].GetExpNeededToGainNextLevel(playerCount, scale);
        }
        return ret;
    }

    public int CurrentTotalExp()
    {
        int playerCount = GameplayPlayersManager.Instance.VikingPlayers.Count;
        float scale = GameGod.I.BalancingData.GetVikingLevelingScale(GameGod.I.Level.RegionName);

        int ret = 0;
        // Adds the requirements of all levels already passed to the experience held in the current
        // one. With requirements of 100 and 150, level 2 and Exp 40, the result is 290.
        for (int i = 0; i < CurrentLevel; i++)
        {
            ret += LevelingData[i].GetExpNeededToGainNextLevel(playerCount, scale);
        }
        ret += Exp;
        return ret;
    }

    /// <summary>
    /// Nulls both events, so nothing that invokes them may run after Clear.
    /// </summary>
    public void Clear() {
        GainedExp.Clear();
		GainedExp = null;
		LevelUp.Clear();
		LevelUp = null;

		_animation = null;
    }
}
