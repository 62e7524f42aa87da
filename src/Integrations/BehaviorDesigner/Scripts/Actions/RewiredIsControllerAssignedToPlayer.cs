/*
 * Behavior Designer action that checks whether the inherited Controller, identified by type and
 * id, is assigned to the player given in playerId, and stores the bool through UpdateStoreValue.
 * It returns Failure only when there is no controller.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Is Controller Assigned To Player")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Is the specified controller assigned to the specified player?")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredIsControllerAssignedToPlayer : ControllerGetBoolAction {

        /// <summary>
        /// This value is read at each update and passed on unchanged, so how special ids such as
        /// the System Player are handled is decided by IsControllerAssignedToPlayer.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("The Rewired Player Id. To use the System Player, enter any value < 0 or 9999999.")]
        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        public global::BehaviorDesigner.Runtime.SharedInt playerId;

        public RewiredIsControllerAssignedToPlayer() {
        }

        /// <summary>
        /// Inherited fields are reset first, then the player id goes back to 0.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            playerId = 0;
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // Without a controller there is nothing to look up, so the store step is skipped.
            if(!HasController) return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            // The controller is passed here by id, not as an object. The task returns Success for
            // both true and false results.
            UpdateStoreValue(ReInput.controllers.IsControllerAssignedToPlayer(Controller.type, Controller.id, playerId.Value));
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
