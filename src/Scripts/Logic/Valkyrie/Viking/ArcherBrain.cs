/*
 * Ranged viking brain that switches its humanoid speed component to running when it goes berserk,
 * so the object needs that component.
 */
using Apex.Steering;
using UnityEngine;
using Apex.Steering.Components;

public class ArcherBrain : RangedVikingBrain
{
	public ArcherBrain()
	{
	}


    protected override void Start()
    {
        base.Start();
    }

	protected override void GoBerserk ()
	{
		base.GoBerserk ();
		var humanSpeedComponent = GetComponent<HumanoidSpeedComponent>();
		humanSpeedComponent.Run();
	}
	
	protected override void UpdateBerserkState()
	{
		base.UpdateBerserkState();

	}
}
