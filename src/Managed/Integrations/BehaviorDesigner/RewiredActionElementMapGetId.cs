/*
 * Copies the ActionElementMap's id into the task's int result through the inherited
 * UpdateStoreValue, then reports Success; the result variable and its reset come from
 * ActionElementMapGetIntAction.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Id")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the unique runtime id of this ActionElementMap. This value is not consistent between game sessions, so do not store it.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetId : ActionElementMapGetIntAction {

        /// <summary>
        /// Reports Success whatever id is read; the stored id is only as current as the last run of
        /// this task.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.id);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
