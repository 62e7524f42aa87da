/*
 * Behavior Designer conditional that returns Success while the inherited Player's
 * GetNegativeButton is true for the Action named in actionName, and Failure otherwise.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Negative Button Held")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the negative button held state of an Action. This will return TRUE as long as the negative button is held. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerNegativeButtonHeld : RewiredPlayerActionBDConditional {

        public RewiredPlayerNegativeButtonHeld() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // Only the negative direction of the Action is tested, so positive input alone never
            // makes this succeed. The check repeats each update.
            return this.Player.GetNegativeButton(actionName.Value) ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
