/*
 * Succeeds only while EncounterManager.I has an encounter that has started and not yet finished.
 * No encounter, one not yet started, or one already finished all fail.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsEncounterActive : Conditional
    {
        public IsEncounterActive()
        {
        }

        public override TaskStatus OnUpdate()
        {
            Encounter encounter = EncounterManager.I.Encounter;

            // The null check comes first, so the other two flags are read only when an encounter
            // exists.
            if (encounter != null && encounter.IsStarted && !encounter.IsFinished)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
