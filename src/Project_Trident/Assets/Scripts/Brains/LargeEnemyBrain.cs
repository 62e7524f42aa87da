/*
 * Enemy that ignores pushes, animation freezes and parried hits, skips the cleanup queue and its
 * blink, and saves the recorder on death when one exists.
 */
using UnityEngine;

public class LargeEnemyBrain : EnemyBrain
{
    public override void FreezeAnimation()
    {
    }

    protected override void Start()
    {
        base.Start();
        timeOutCounter = this.attackCooldown;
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

    protected override void OnDeath_Enemy(DeathHandler handler)
    {
        base.OnDeath_Enemy(handler);
        if (RecorderAdder.Exist)
            RecorderAdder.I.Save();
    }
}
