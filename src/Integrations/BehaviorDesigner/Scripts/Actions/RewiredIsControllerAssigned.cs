/*
 * Behavior Designer action that stores, through UpdateStoreValue, whether the inherited Controller
 * is assigned to any player. It fails only when no controller is available.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Is Controller Assigned")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Is the specified controller assigned to any players?")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredIsControllerAssigned : ControllerGetBoolAction {

        public RewiredIsControllerAssigned() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The early Failure return skips UpdateStoreValue, so any value stored earlier is left
            // unchanged.
            if(!HasController) return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            // Both the controller's type and the controller object are passed. The task succeeds
            // whether the stored result is true or false.
            UpdateStoreValue(ReInput.controllers.IsControllerAssigned(Controller.type, Controller));
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
