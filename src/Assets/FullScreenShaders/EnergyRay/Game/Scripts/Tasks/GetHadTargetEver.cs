/*
 * Succeeds when this agent's ActorBrain, cached in OnStart, reports HadTargetEver. It fails
 * otherwise, or when the transform is gone.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetHadTargetEver : Conditional
    {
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
            // _me comes from OnStart, so this check relies on OnStart having run and on the agent
            // carrying an ActorBrain.
            if(_me.HadTargetEver)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
