/*
 * Takes the agent's current Threat from its own ActorBrain, cached in OnStart, and tries to mark
 * it as the target. Only when MarkMyTarget accepts it are the three shared outputs set to that
 * actor. A refusal clears all three outputs and fails, so later tasks never see a rejected actor.
 * Having no threat at all fails and leaves the outputs as they were.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetHighestThreatActor : Conditional
    {
        [Tooltip("The object variable that will be set when a object is found what the object is")]
        public SharedGameObject returnedObject;
        [Tooltip("The object variable that will be set when a object is found what the object is")]
        public SharedActorBrain returnedActor;
        [Tooltip("The object variable that will be set when a object is found what the object is")]
        public SharedGameObjectList returnedObjectList;

        private ActorBrain _me;

        public override void OnAwake()
        {
        }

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

            // Threat is read from the agent's own brain; this task runs no search of its own.
            ActorBrain highestThreat = _me.Threat;

            if (highestThreat != null)
            {
                // MarkMyTarget returns whether the target was accepted. On a refusal, the outputs
                // are emptied before failing, so a stale target is not left behind.
                if(!_me.MarkMyTarget(highestThreat))
                {
                    returnedObject.Value = null;
                    returnedActor.Value = null;
                    returnedObjectList.Value.Clear();
                    return TaskStatus.Failure;
                }
                returnedObject.Value = highestThreat.gameObject;
                returnedActor.Value = highestThreat;
                // The list is cleared before adding, so it holds just the threat actor.
                returnedObjectList.Value.Clear();
                returnedObjectList.Value.Add(highestThreat.gameObject);
                return TaskStatus.Success;
            }
            else
            {
                // With no threat, the outputs are not cleared here, so they may still hold an
                // earlier result.
                return TaskStatus.Failure;
            }
        }
    }
}
