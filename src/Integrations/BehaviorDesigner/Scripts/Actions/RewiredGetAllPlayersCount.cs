/*
 * Behavior Designer action that reads ReInput.players.allPlayerCount on every update and writes it
 * into the inherited shared int storeValue. It always returns Success.
 */
namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get All Players Count")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the number of Players including the System Player.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetAllPlayersCount : GetIntAction {

        public RewiredGetAllPlayersCount() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            // Each update overwrites the previous stored value, so the shared variable holds the
            // count as of the latest tick.
            storeValue.Value = ReInput.players.allPlayerCount;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
