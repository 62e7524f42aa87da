/*
 * Succeeds when the chosen actor reports WasEverVisible. The actor is the shared target if one is
 * set, otherwise this object's own ActorBrain. The choice is made again on each tick, so changes
 * to target take effect immediately.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetWasEverVisible : Conditional
    {
        public SharedActorBrain target;

        ActorBrain _actor;

        public override TaskStatus OnUpdate()
        {
            if (this.transform == null)
            {
                return TaskStatus.Failure;
            }

            // Re-resolved on each update. If no target is set and this object has no ActorBrain,
            // _actor is null at the check below.
            if (this.target != null && this.target.Value != null)
            {
                this._actor = this.target.Value;
            }
            else
            {
                this._actor = this.gameObject.GetComponent(typeof(ActorBrain)) as ActorBrain;
            }

            if(_actor.WasEverVisible)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
