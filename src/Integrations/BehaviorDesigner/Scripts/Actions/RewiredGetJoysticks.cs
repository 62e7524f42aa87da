/*
 * Behavior Designer action that copies each joystick from ReInput.controllers.Joysticks into the
 * inherited workingList, then calls UpdateStoreValue. It always returns Success.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Joysticks")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets a collection of connected Joysticks.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetJoysticks : GetRewiredObjectListAction {

        public RewiredGetJoysticks() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            var joysticks = ReInput.controllers.Joysticks;
            // With a null collection the bound is 0, so nothing is added, but the store step below
            // still runs.
            for(int i = 0; i < (joysticks == null ? 0 : joysticks.Count); i++) {
                workingList.Add(joysticks[i]);
            }
            UpdateStoreValue();
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
