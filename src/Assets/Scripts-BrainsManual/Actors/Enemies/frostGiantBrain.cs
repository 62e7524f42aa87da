using GameGlobals;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Enemy that ignores trips, stuns, pushes, parry stuns, running animation and cleanup, and starts
/// in defence mode.
/// </summary>
public class frostGiantBrain : EnemyBrain
{
    public float AnimationFreezeDuration;

    public override void FreezeAnimation()
    {
        // A zero or negative duration leaves the animation speed alone, so freezing is opt-in per
        // prefab.
        if (AnimationFreezeDuration <= 0)
        {
            return;
        } 
        _animationFreezeCounter = AnimationFreezeDuration;
        SpineSkeletonAnimation.timeScale = GameGod.I.AnimationFrozenTimeScale;
    }

    protected override void Start()
    {
        base.Start();
        // Set after base.Start, so this enemy begins in defence mode whatever base.Start does.
        DefenceMode = true;
    
        foreach (Slot slot in SpineSkeletonAnimation.Skeleton.Slots)
        {
            // Only the slot with this exact name gets a random colour from Global.hairColors;
            // other slots keep theirs.
            if (slot.Data.Name == "viking_headColor")
            {
                Color rndColor = Global.hairColors.PickRandom();
                slot.SetColor(rndColor);
            }
        }
    }
    public override void TripBy(ActorBrain source)
    {
        //no stuns
    }
    public override void Stun(StunDuration duration)
    {
        //no stuns
    }
    public override void Push(ComboMovement movement, ActorBrain origin)
    {
        //no pushing
    }
    public override void MakeUnique()
    {
        //We dont want this command called for this character
    }
    public override void MakeChampion()
    {
        //We dont want this command called for this character;
    }
    protected override void MyHitWasParried(ActorBrain target)
    {
        //Dont want this to be stunned
    }
    protected override void UpdateRunningCheck(Vector3 velocity, Vector3 input, float deltaTime)
    {
        //Dont want the running animation for this enemy
    }

    /// <summary>
    /// Empty on purpose: this actor is never queued for cleanup.
    /// </summary>
    protected override void EnqueueForCleanup()
    {
        //This particualt enemy wont be cleaned up, as it is always present and needed throughout the entire game
    }

    public override void StartDefenceMode(ComboStep comboStep)
    {
        DefenceMode = true;
        WalkModeMachine.StartDefence();
    }
}
