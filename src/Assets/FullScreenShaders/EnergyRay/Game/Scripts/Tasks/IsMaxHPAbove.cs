/*
 * Succeeds when the chosen actor's LifeBrain.maxHp is strictly above the shared Threshold. OnStart
 * resolves the actor once, taking the shared Actor when it holds a value and otherwise the
 * ActorBrain on this GameObject. A missing actor fails.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsMaxHPAbove : Conditional
    {
        public SharedActorBrain Actor;
        public SharedFloat Threshold;

        private ActorBrain _actor;

        public override void OnStart()
        {
            if (Actor != null && Actor.Value != null)
            {
                _actor = Actor.Value;
            }
            else
            {
                _actor = gameObject.GetComponent(typeof(ActorBrain)) as ActorBrain;
            }
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (_actor == null)
            {
                return TaskStatus.Failure;
            }

            // Strict greater-than: a max HP exactly equal to Threshold fails. Threshold is read on
            // each update.
            if(_actor.LifeBrain.maxHp > this.Threshold.Value)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
