/*
 * Behavior Designer conditional that feeds GetAxisRaw, for the Action named in actionName, into
 * the inherited Compare and returns that status.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Compare Axis Raw")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the the raw axis value of an Action.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerCompareAxisRaw : RewiredPlayerActionCompareFloatBDConditional {

        public RewiredPlayerCompareAxisRaw() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // It uses the raw value instead of GetAxis, so its result can differ from the plain
            // axis comparison for the same Action.
            return Compare(this.Player.GetAxisRaw(actionName.Value));
        }
    }
}
