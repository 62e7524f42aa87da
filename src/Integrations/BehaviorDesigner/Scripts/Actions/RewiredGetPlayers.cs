/*
 * Behavior Designer action that copies each Player from ReInput.players.Players into the inherited
 * workingList and then calls UpdateStoreValue. It always returns Success, even when the collection
 * is null or empty.
 */
using System;

namespace Rewired.Integration.BehaviorDesigner {
    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/ReInput/Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Players")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets a collection of Players. Does not include the System Player.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredGetPlayers : GetRewiredObjectListAction {

        public RewiredGetPlayers() {
        }

        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            var players = ReInput.players.Players;
            // A null collection makes the bound 0, so no items are added and no exception is
            // thrown.
            for(int i = 0; i < (players == null ? 0 : players.Count); i++) {
                workingList.Add(players[i]);
            }
            UpdateStoreValue();
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
