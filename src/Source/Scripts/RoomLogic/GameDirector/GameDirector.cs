/*
 * Decides when a registered enemy becomes special. An eligible enemy counts down a random
 * interval, and when the count runs out, that enemy becomes unique with UniqueChance, otherwise a
 * champion. Counting pauses while a special enemy is alive or a registered hint is unused.
 * HintSpecial promotes an enemy directly and can bypass the live-special check.
 */
using UnityEngine;

[System.Serializable]
public class GameDirector
{
    public IntRange EveryXEnemyIsChampion = new IntRange(7, 11);
    public float UniqueChance = 0.01f;

    public EnemyBrain CurrentSpecial { get; private set; }
    private int _enemiesCount;
    private IHint _lastHint;

    /// <summary>
    /// Call this before RegisterEnemy; with the counter at 0, the first eligible enemy would go to
    /// -1 and be promoted at once.
    /// </summary>
    public void Init()
    {
        _enemiesCount = EveryXEnemyIsChampion.RandomValue;
    }

    public void RegisterBossEnemy(EnemyBrain enemy)
    {
        CurrentSpecial = enemy;
        _enemiesCount = EveryXEnemyIsChampion.RandomValue;
    }

    public void HintResetCounter(HintResetCounter reset)
    {
        _enemiesCount = EveryXEnemyIsChampion.RandomValue;
    }

    public void RegisterHint(IHint hint)
    {
        _lastHint = hint;
    }

    public void RegisterEnemy(EnemyBrain enemy)
    {
        if (!enemy.CanBeSpecial)
        {
            return;
        }

        if (CurrentSpecial != null && CurrentSpecial.IsAlive())
        {
            return;
        }
        if (_lastHint != null && !_lastHint.Used)
        {
            return;
        }

        // A counter of 3 needs three eligible registrations; the third one is promoted.
        _enemiesCount--;
        if (_enemiesCount > 0)
        {
            return;
        }

        ResetCounter();

        // Random.value lies in [0, 1], so 0.01 gives about a 1 in 100 chance of a unique.
        float val = Random.value;
        if (val < UniqueChance)
        {
            enemy.MakeUnique();
        }
        else
        {
            // CurrentSpecial is not set here; IamSpecial is the public way to record it.
            enemy.MakeChampion();
        }
    }

    public void IamSpecial(EnemyBrain enemy)
    {
        CurrentSpecial = enemy;
    }

    private void ResetCounter()
    {
        _enemiesCount = EveryXEnemyIsChampion.RandomValue;
    }

    public void HintSpecial(EnemyBrain enemy, SpecialType specialType, bool force)
    {
        if (!enemy.CanBeSpecial)
        {
            Debug.LogErrorFormat("Error: GameDirector.HintSpecial on enemy that has CanBeSpecial=False, {0}", enemy.name);
            return;
        }

        if (specialType == SpecialType.Normal)
        {
            return;
        }

        // force skips only the live-special check; CanBeSpecial and Normal still end the call.
        if (!force && CurrentSpecial != null && CurrentSpecial.IsAlive())
        {
            return;
        }

        switch (specialType)
        {
            case SpecialType.Normal:
                break;
            case SpecialType.Champion:
                enemy.MakeChampion();
                break;
            case SpecialType.Unique:
                enemy.MakeUnique();
                break;
            default:
                break;
        }

        // A hinted promotion also restarts the countdown.
        ResetCounter();

        CurrentSpecial = enemy;
    }
}
