/*
 * Ties a warrior viking's parry to stamina. Defence starts only with stamina available, and the
 * guard drops when a hit is parried without stamina or when stamina segment 0 is used while
 * parrying. Starting a parry raises the LifeBrain parry counter by one rather than timing it, and
 * berserk adds running plus a target offset of -1 on x.
 */
using Spine;
using Apex.Steering;
using Apex;
using UnityEngine;


public class WarriorBrain : VikingBrain
{
	protected override void Start()
	{
		base.Start();
		StaminaManager.SegmentUsed.Add(StaminaUsed);
	}

	private void StaminaUsed(int index)
	{
		if (index == 0 && LifeBrain.IsParrying)
			DefendUp(false); // Stamina buff Parry antispam patch
	}

	private void OnWalkBackStartPost(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{

	}

	public override void DefendDownHold(bool canCombo)
	{
		if (DefenceMode)
			return;
		if (!StaminaManager.CanUseStamina())
			return;
		
		Act(ActionButton.ButtonB_Defend, false, true, false);
	}

	public override void StartDefenceMode(ComboStep comboStep)
	{
		// The parry counter is raised before the combo animation plays and DefenceMode is set.
		StartParrying(DefenceModeParryTime);
		
		if(comboStep!=null)
		 SpineSkeletonAnimation.state.SetAnimation(comboStep.AnimationTrack, comboStep.Animation, false);
		
		DefenceMode = true;
		WalkModeMachine.StartDefence();
    }
	
	public override void HitParried()
	{
		if(!StaminaManager.CanUseStamina())
			DefendUp(false); // Stamina buff Parry antispam patch
		
		base.HitParried();
	}

	protected override void StartParrying(float duration)
	{
		LifeBrain.parrying++;
	}
	
	public override void DefendUp(bool v)
	{
		base.DefendUp(v);
	}

	protected override void GoBerserk()
	{
		base.GoBerserk();
		var hsc = GetComponent<Apex.Steering.Components.HumanoidSpeedComponent>();
		hsc.Run();
		
		_targetOffset = new Vector3(-1f, 0f);
	}

	protected override void UpdateBerserkState()
	{

		base.UpdateBerserkState();
	}
	
	
}
