/*
 * Behavior Designer conditional that maps the inherited Player's GetAnyButtonUp to Success when
 * true and Failure when false. It is evaluated anew on each update.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Player/Input")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Player Any Button Just Released")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Evaluates the button just released state for all Actions. This will only return TRUE for the first frame the button is released. This will return TRUE each time any button is released even if others are being held down. This also applies to axes being used as buttons.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredPlayerAnyButtonJustReleased : RewiredPlayerBDConditional {

        public RewiredPlayerAnyButtonJustReleased() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // A release of any button is enough, even while other buttons are still held. The task
            // keeps no state between calls.
            return this.Player.GetAnyButtonUp() ? global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
