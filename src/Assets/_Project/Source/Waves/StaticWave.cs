using UnityEngine;

public class StaticWave : Wave 
{
    protected override void Start()
    {
        GetComponentsInChildren(true, _actors);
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
