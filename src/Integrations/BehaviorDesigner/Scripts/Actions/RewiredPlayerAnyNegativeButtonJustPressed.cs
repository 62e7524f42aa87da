/*
 * Behavior Designer conditional that returns Success when the inherited Player's
 * GetAnyNegativeButtonDown is true and Failure otherwise. It re-checks on every update.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Any Negative Button Just Pressed")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button just pressed state of all Actions. This will only return TRUE only on the first frame any button is pressed or for the duration of the Button Down Buffer time limit if set in the Input Behavior assigned to the Action. This will return TRUE each time any button is pressed even if others are being held down. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerAnyNegativeButtonJustPressed : RewiredPlayerBDConditional {

        public RewiredPlayerAnyNegativeButtonJustPressed() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // Only the negative side is queried here. The length of time it reports true depends
            // on GetAnyNegativeButtonDown, and this task keeps no timer or stored value.
            return this.Player.GetAnyNegativeButtonDown() ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
