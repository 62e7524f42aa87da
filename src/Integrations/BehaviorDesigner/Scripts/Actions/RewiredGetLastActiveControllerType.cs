/*
 * Behavior Designer action that asks ReInput.controllers for the last active controller type and
 * stores it as an int in the inherited storeValue. It always returns Success.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Controllers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Last Active Controller Type")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Get the last controller type that produced input.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetLastActiveControllerType : GetIntAction {

        public RewiredGetLastActiveControllerType() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The int cast is needed because storeValue is a shared int. The stored number is the
            // enum member's underlying value, so any reader must compare against those values.
            storeValue.Value = (int)ReInput.controllers.GetLastActiveControllerType();
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
