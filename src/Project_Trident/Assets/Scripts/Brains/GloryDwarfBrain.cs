/*
 * Enemy whose balancing always scales hp and points by a region factor and then, with two or more
 * players, scales hp and attack linearly per extra player; it ignores pushes, animation freezes
 * and parried hits.
 */
using UnityEngine;

public class GloryDwarfBrain : EnemyBrain
{
    public override void FreezeAnimation()
    {
    }

    protected override void Start()
    {
        base.Start();
        // Allows an immediate first attack.
        timeOutCounter = this.attackCooldown;
    }

    /// <summary>
    /// Example: region factor 2 turns hp 100 and points 50 into 200 and 100; three players with
    /// BonusAtkPerPlayer 0.25 then give atk 10 × 1.5 = 15. Health is reset even with one player.
    /// </summary>
    protected override void Balance()
    {
        if (GameGod.I == null)
            return;

        BalancingData bd = GameGod.I.BalancingData;
        //First - scale anyway, from hp difficulty multiplier
        float hpDiffMult = bd.GetGoldDwarfHpScale(GameGod.I.Level.RegionName);
        this.hp = Mathf.CeilToInt(this.hp * hpDiffMult);
        this.points = Mathf.CeilToInt(this.points * hpDiffMult);

        if (GameplayPlayersManager.Instance != null)
        {
            int num = GameplayPlayersManager.Instance.VikingPlayers.Count;
            if (num > 1)
            {
                float hpMult = (1 + (num - 1) * bd.BonusHealthPerPlayer);
                this.hp = Mathf.CeilToInt(this.hp * hpMult);

                float atkMult = (1 + (num - 1) * bd.BonusAtkPerPlayer);
                this.atk = Mathf.CeilToInt(this.atk * atkMult);

                float pointsMult = bd.GetPointsMultiplier(num);
                this.points = Mathf.CeilToInt(this.points * pointsMult);
            }
        }

        ResetHealthStats();
    }

    public override void Push(ComboMovement movement, ActorBrain origin)
    {
        //do nothing
    }

    protected override void MyHitWasParried(ActorBrain target) { }
}
