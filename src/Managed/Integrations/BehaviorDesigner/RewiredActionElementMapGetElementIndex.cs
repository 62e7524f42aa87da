/*
 * Copies the ActionElementMap's element index into the task's int result through the inherited
 * UpdateStoreValue, then reports Success; the result variable and its reset come from
 * ActionElementMapGetIntAction.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Element Index")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the controller element index pointed to by this mapping.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetElementIndex : ActionElementMapGetIntAction {

        /// <summary>
        /// Reports Success whatever index is read, so any range check falls to the tasks reading
        /// the result.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.elementIndex);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
