/*
 * Behavior Designer action that copies each Player from ReInput.players.AllPlayers into the
 * inherited workingList, then calls UpdateStoreValue and always returns Success.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get All Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets a collection of Players including the System Player.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetAllPlayers : GetRewiredObjectListAction {

        public RewiredGetAllPlayers() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            var players = ReInput.players.AllPlayers;
            // A null collection counts as zero items, so nothing is added, yet UpdateStoreValue
            // still runs and the task still succeeds.
            for(int i = 0; i < (players == null ? 0 : players.Count); i++) {
                workingList.Add(players[i]);
            }
            UpdateStoreValue();
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
