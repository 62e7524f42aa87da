/*
 * Succeeds when this agent is farther than distance from targetPosition, with hysteresis so the
 * result does not flicker near the boundary. The last status is remembered between ticks and
 * decides which threshold applies.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsPositionFartherThan : Conditional
    {
        public SharedVector3 targetPosition;
		public SharedFloat distance;
		public SharedFloat hysteresis;

		/// <summary>
		/// Carries the previous result across ticks. It starts as Failure, so the first check uses
		/// the wider threshold.
		/// </summary>
		private TaskStatus PreviousStatus = TaskStatus.Failure;


		public override TaskStatus OnUpdate()
        {
            
            // A missing shared variable counts as far away.
            if(targetPosition == null)
            {
                return PreviousStatus = TaskStatus.Success;
            }


            // Example: distance 10, hysteresis 1. The task turns Success only beyond 11, then
            // stays Success until the distance drops to 9 or less.
            if(PreviousStatus == TaskStatus.Failure)
            {
				if (Vector3.Distance(transform.position, targetPosition.Value) > distance.Value + hysteresis.Value)
				{
					return PreviousStatus = TaskStatus.Success;
				}
			}
			else if (PreviousStatus == TaskStatus.Success)
			{
				if (Vector3.Distance(transform.position, targetPosition.Value) > distance.Value - hysteresis.Value)
				{
					return PreviousStatus = TaskStatus.Success;
				}
			}

            return PreviousStatus = TaskStatus.Failure;
        }
    }
}
