/*
 * Behavior Designer conditional that checks, through GetAnyNegativeButtonPrev, whether any
 * negative button was held in the previous frame. It returns Success for true and Failure for
 * false.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Any Negative Button Held Prev")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the negative button held state of an any Action during the previous frame. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerAnyNegativeButtonHeldPrev : RewiredPlayerBDConditional {

        public RewiredPlayerAnyNegativeButtonHeldPrev() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // This uses last frame's state, so a negative input that starts this frame is only
            // seen one update later.
            return this.Player.GetAnyNegativeButtonPrev() ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
