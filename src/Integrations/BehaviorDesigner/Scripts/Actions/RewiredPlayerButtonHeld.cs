/*
 * Behavior Designer conditional that looks up the Action named by the inherited actionName and
 * returns Success while the Player's GetButton reports it held. Otherwise it returns Failure.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Button Held")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button held state of an Action. This will return TRUE as long as the button is held. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerButtonHeld : RewiredPlayerActionBDConditional {

        public RewiredPlayerButtonHeld() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The Action is looked up by its name string on every update, so a name that matches
            // nothing gives whatever GetButton returns for it.
            return this.Player.GetButton(actionName.Value) ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
