/*
 * Behavior Designer conditional that maps the inherited Player's GetButtonUp, for the Action named
 * in actionName, to Success when true and Failure when false.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Button Just Released")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button just released state for an Action. This will only return TRUE for the first frame the button is released. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerButtonJustReleased : RewiredPlayerActionBDConditional {

        public RewiredPlayerButtonJustReleased() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // This is re-checked each update and keeps no memory, so a release is observed only
            // while GetButtonUp reports it.
            return this.Player.GetButtonUp(actionName.Value) ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
