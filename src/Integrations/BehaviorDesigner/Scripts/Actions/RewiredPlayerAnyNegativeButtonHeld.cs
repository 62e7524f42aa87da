/*
 * Behavior Designer conditional that asks the inherited Player, through GetAnyNegativeButton,
 * whether any negative button is held. It returns Success while that holds and Failure otherwise.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Any Negative Button Held")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the negative button held state of all Actions. This will return TRUE as long as any negative button is held. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerAnyNegativeButtonHeld : RewiredPlayerBDConditional {

        public RewiredPlayerAnyNegativeButtonHeld() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The check is repeated on every update and nothing is stored, so the result lives
            // only in the returned status.
            return this.Player.GetAnyNegativeButton() ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
