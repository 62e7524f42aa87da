/*
 * Boss enemy that deals lethal damage to other enemies, flags its ultimate after every action,
 * ignores pushes and parried hits, skips the cleanup queue and saves the recorder on death.
 */
using UnityEngine;

public class SigurdBossBrain : EnemyBrain
{
    protected override void Start()
    {
        base.Start();
        // Allows an immediate first attack.
        timeOutCounter = this.attackCooldown;      
    }

    public override bool Attack(Transform target)
    {
       return base.Attack(target);
    }
    
    /// <summary>
    /// Against an EnemyBrain the attack is three times the target's current hp, e.g. 40 hp gives
    /// 120; the crit flag still comes from the base roll.
    /// </summary>
    public override int GetAtk(out bool isCrit, ActorBrain enemy, bool canBeCrit = true, bool canUseUpBonus = true)
    {
        int atk = base.GetAtk(out isCrit, enemy, canBeCrit, canUseUpBonus);
        if (enemy is EnemyBrain)
            return enemy.LifeBrain.hp * 3; //to kill him 
        return atk;
    }

    public override void Push(ComboMovement movement, ActorBrain origin)
    {
        //do nothing
    }

    protected override void EnqueueForCleanup()
    {
        //we dont need camera to know He is dieded
    }

    protected override void MyHitWasParried(ActorBrain target) { }

    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = true, bool isAI = false)
    {
        var x = base.Act(a, canCombo, canActionGhost, isAI);

        this.ConditionManager.SetActorUlti(true);
        
        return x;
    }

    protected override void OnDeath_Enemy(DeathHandler handler)
    {
        base.OnDeath_Enemy(handler);
        if (RecorderAdder.Exist)
            RecorderAdder.I.Save();
    }
}
