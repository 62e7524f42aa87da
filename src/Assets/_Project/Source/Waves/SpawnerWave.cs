/*
 * A wave that tracks the spawners under it and every ActorBrain they spawn. It finishes once no
 * spawner remains and all spawned actors have died. Event handlers only queue spawner removals,
 * and Update applies them before the base class checks for completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerWave : Wave 
{
    protected List<Spawner> _spawners = new List<Spawner>();
    protected List<Spawner> _spawnersToBeRemoved = new List<Spawner>(); 

    protected override void Update()
    {
        if (_isFinished) return;

        for (int i = 0; i < _spawnersToBeRemoved.Count; i++)
        {
            var spawner = _spawnersToBeRemoved[i];

            spawner.Spawned.Remove(OnSpawn);
            spawner.Finished.Remove(OnSpawnerFinished);

            _spawners.Remove(spawner);
        }

        _spawnersToBeRemoved.Clear();

        base.Update();
    }

    protected override bool IsFinished()
    {
        return _actors.Count == 0 && _spawners.Count == 0;
    }

    public override void Restart()
    {
        base.Restart();

        // Clears and refills the list from active children only. Disabled or IgnoredForWaveFinish
        // spawners are queued for removal, so they never hold the wave open.
        GetComponentsInChildren(false, _spawners);

        for (int i = 0; i < _spawners.Count; i++)
        {
            var spawner = _spawners[i];
            if (!spawner.enabled || spawner.IgnoredForWaveFinish)
            {
                _spawnersToBeRemoved.Add(spawner);
                continue;
            }

            spawner.Spawned.Add(OnSpawn);
            spawner.Finished.Add(OnSpawnerFinished);
        }

        _isFinished = false;
    }

    /// <summary>
    /// A spawned object without an ActorBrain is not tracked and does not delay the wave.
    /// </summary>
    private void OnSpawn(Spawner spawner, GameObject instance)
    {
        var actor = instance.GetComponent<ActorBrain>();
        if (actor == null)
        {
            return;
        }

        _actors.Add(actor);
        actor.Died.Add(OnActorKilled);
    }

    private void OnSpawnerFinished(Spawner spawner)
    {
        _spawnersToBeRemoved.Add(spawner);
    }
}
