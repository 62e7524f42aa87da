/*
 * Behavior Designer conditional that feeds the previous-frame axis value from GetAxisPrev, for the
 * Action named in actionName, into the inherited Compare.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Compare Axis Prev")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the the previous axis value of an Action.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerCompareAxisPrev : RewiredPlayerActionCompareFloatBDConditional {

        public RewiredPlayerCompareAxisPrev() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // This compares last frame's value, so its result lags the plain axis comparison by
            // one update.
            return Compare(this.Player.GetAxisPrev(actionName.Value));
        }
    }
}
