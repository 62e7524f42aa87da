/*
 * Succeeds while this agent's ActorBrain reports frozen animation and copies the remaining frozen
 * time into FrozenTimeLeft. It fails otherwise, or when the transform or brain is missing.
 */
using UnityEngine;
using TMPro;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    [TaskCategory("DieForValhalla")]
    public class IsActorAnimationFrozen : Conditional
    {
        public SharedFloat FrozenTimeLeft;
        private ActorBrain _me;

        public override void OnStart()
        {
            _me = transform.GetComponent<ActorBrain>();
        }

        public override TaskStatus OnUpdate()
        {
            if (transform == null)
            {
                return TaskStatus.Failure;
            }
            if (_me == null)
            {
                return TaskStatus.Failure;
            }
            if(_me.AnimationFrozen)
            {
                // Written only on success, so after a failure FrozenTimeLeft keeps its last value.
                FrozenTimeLeft.Value = _me.AnimationFrozenTimeLeft;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
