/*
 * A wave over the ActorBrains already under it, inactive ones included, that finishes when all of
 * them have died. Its Start replaces the base call to Restart.
 */
using UnityEngine;

public class StaticWave : Wave 
{
    protected override void Start()
    {
        GetComponentsInChildren(true, _actors);
        _actors.ForEach(a => a.Died.Add(OnActorKilled));
    }

    protected override void Update()
    {
        base.Update();   
    }

    protected override bool IsFinished()
    {
        return _actors.Count == 0;
    }
}
