/*
 * Behavior Designer action that writes ReInput.players.playerCount into the inherited shared int
 * storeValue on every update and always returns Success.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Player Count")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Get the number of Players. Does not include the System Player.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetPlayerCount : GetIntAction {

        public RewiredGetPlayerCount() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // The count is read at each update, so a change is visible on the next tick.
            storeValue.Value = ReInput.players.playerCount;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
