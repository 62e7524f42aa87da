/*
 * Behavior Designer action that writes ReInput.controllers.customControllerCount into the
 * inherited shared int storeValue on every update and always returns Success.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Custom Controller Count")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("The number of custom controllers.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetCustomControllerCount : GetIntAction {

        public RewiredGetCustomControllerCount() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The count is read fresh here rather than cached, so a controller change shows up on
            // the next tick.
            storeValue.Value = ReInput.controllers.customControllerCount;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
