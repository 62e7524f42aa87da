/*
 * Viking brain that, on going berserk, switches its humanoid speed component to running and sets
 * its target offset to one unit along negative x.
 */
using Apex.Steering;
using UnityEngine;
using Apex.Steering.Components;

public class BerserkBrain : VikingBrain
{
	public BerserkBrain()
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
		_targetOffset = new Vector3(-1f, 0f, 0f);
	}
	
	protected override void UpdateBerserkState()
	{
		base.UpdateBerserkState();

	}
}
