/*
 * Behavior Designer action that reads ReInput.controllers.joystickCount on every update, stores it
 * in the inherited shared int storeValue, and always returns Success.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Joystick Count")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("The number of joysticks currently connected.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetJoystickCount : GetIntAction {

        public RewiredGetJoystickCount() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // This overwrites the last stored count; the task never fails, even when the count is
            // zero.
            storeValue.Value = ReInput.controllers.joystickCount;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
