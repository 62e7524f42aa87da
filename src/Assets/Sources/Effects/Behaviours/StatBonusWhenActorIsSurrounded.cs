/*
 * Spirit-based stat bonus that holds only while the actor is alive and at least EnemyCount enemies
 * are within Radius. Update samples that count every CheckTick seconds through
 * cameraScript.I.GetClosestEnemies. It searches around the player's actor when played on a player,
 * otherwise around _actor.
 */
using System.Collections.Generic;
using UnityEngine;




public class StatBonusWhenActorIsSurrounded : StatBonusSpiritBased
{
    public float Radius;

    public int EnemyCount;

    public float CheckTick;

    private float _counter = 0;

    private int _enemiesAround;

    private List<ActorBrain> _results = new List<ActorBrain>();

    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        // Between samples, the last count is used. Example: with EnemyCount 3, a count of 3 passes
        // and a count of 2 fails.
        return actor.IsAlive() && !(_enemiesAround < EnemyCount);
    }

    protected override void Update()
    {
        base.Update();

        _counter += Time.deltaTime;

        if(_counter > CheckTick)
        {
            // Subtracting instead of resetting keeps the overshoot, so samples stay on the
            // CheckTick spacing.
            _counter -= CheckTick;

            if(_player != null)
            {
                _enemiesAround = cameraScript.I.GetClosestEnemies(_player.Actor.Transform, Radius, _results);

            }
            else
            {
                _enemiesAround = cameraScript.I.GetClosestEnemies(_actor.Transform, Radius, _results);
            }
        }
    }

}
