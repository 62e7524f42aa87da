/*
 * Succeeds while the chosen actor reports that it is attacking. OnStart resolves the actor once,
 * preferring the shared target and falling back to this GameObject's ActorBrain. A missing actor
 * makes every update fail.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsAttacking : Conditional
    {
        public SharedActorBrain target;

        ActorBrain _actor;

		public override void OnStart()
		{
			// Evaluated at start only, so later changes to target are ignored until the task
			// restarts.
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

            // Only the attacking state is checked here, with no check on the attack frame.
            if (this._actor.IsAttacking())
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
