/*
 * Succeeds when the chosen actor is affected by the configured EffectType. OnStart resolves the
 * actor once: the shared target if it holds a value, otherwise the ActorBrain on this GameObject.
 * OnUpdate fails when neither exists and otherwise passes the effect type to the actor's own
 * check.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla/Effects")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsAffectedBy : Conditional
    {
        public SharedActorBrain target;

        /// <summary>
        /// Effect type tested on each update. It is a plain field set in the inspector, not a
        /// shared variable.
        /// </summary>
        public EffectType EffectType;

        ActorBrain _actor;

		public override void OnStart()
		{
			// Fixed for the whole run of the task. A target assigned later is picked up only on
			// the next start.
			if (this.target != null && this.target.Value != null)
			{
				this._actor = this.target.Value;
			}
			else
			{
				this._actor = this.gameObject.GetComponent(typeof(ActorBrain)) as ActorBrain;
			}

			base.OnStart();
		}

		public override TaskStatus OnUpdate()
        {
            if (this._actor == null)
            {
                return TaskStatus.Failure;
            }

            if (this._actor.IsAffectedBy(this.EffectType))
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
