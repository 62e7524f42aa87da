/*
 * Behavior Designer action that gathers the controllers from ReInput.controllers.CustomControllers
 * into the inherited workingList and then calls UpdateStoreValue. It returns Success whether or
 * not any controllers were found.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Custom Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets a collection of connected Custom Controllers.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetCustomControllers : GetRewiredObjectListAction {

        public RewiredGetCustomControllers() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            var customControllers = ReInput.controllers.CustomControllers;
            // A null collection yields a bound of 0, so the loop body is skipped instead of
            // throwing.
            for(int i = 0; i < (customControllers == null ? 0 : customControllers.Count); i++) {
                workingList.Add(customControllers[i]);
            }
            // This runs only after the loop, so it sees every controller added in this pass.
            UpdateStoreValue();
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
