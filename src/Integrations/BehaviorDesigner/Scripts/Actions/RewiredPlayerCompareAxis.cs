/*
 * Behavior Designer conditional that reads the current axis value of the Action named in
 * actionName and passes it to the inherited Compare.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Compare Axis")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the the axis value of an Action.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerCompareAxis : RewiredPlayerActionCompareFloatBDConditional {

        public RewiredPlayerCompareAxis() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The status that Compare returns is passed through unchanged; this class adds no
            // threshold of its own.
            return Compare(this.Player.GetAxis(actionName.Value));
        }
    }
}
