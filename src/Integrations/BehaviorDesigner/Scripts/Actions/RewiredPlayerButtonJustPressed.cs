/*
 * Behavior Designer conditional that returns Success when the inherited Player's GetButtonDown is
 * true for the Action named in actionName, and Failure otherwise.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Button Just Pressed")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button just pressed state of an Action. This will only return TRUE only on the first frame the button is pressed or for the duration of the Button Down Buffer time limit if set in the Input Behavior assigned to this Action. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerButtonJustPressed : RewiredPlayerActionBDConditional {

        public RewiredPlayerButtonJustPressed() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The name is read from the shared variable at each update, so changing it at runtime
            // takes effect on the next tick. Press timing and buffering are decided inside
            // GetButtonDown.
            return this.Player.GetButtonDown(actionName.Value) ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
