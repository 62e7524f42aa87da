/*
 * A plain enemy brain whose Start, after the base start-up, sets timeOutCounter to the full
 * attackCooldown.
 */
using UnityEngine;

public class minion1Brain : EnemyBrain
{
    protected override void Start()
    {
        base.Start();
        timeOutCounter = this.attackCooldown;
    }
}
