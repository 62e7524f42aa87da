/*
 * Behavior Designer conditional that asks the inherited Player, through GetAnyButton, whether any
 * button is held. It maps true to Success and false to Failure, and it re-checks on every update.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Any Button Held")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button held state of all Actions. This will return TRUE as long as any button is held. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerAnyButtonHeld : RewiredPlayerBDConditional {

        public RewiredPlayerAnyButtonHeld() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // Nothing is stored; the answer travels only in the returned status, which a parent
            // composite reads directly.
            return this.Player.GetAnyButton() ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
