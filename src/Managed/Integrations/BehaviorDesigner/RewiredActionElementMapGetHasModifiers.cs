/*
 * Copies the ActionElementMap's hasModifiers flag into the task's bool result through the
 * inherited UpdateStoreValue, then reports Success; the result variable and its reset come from
 * ActionElementMapGetBoolAction.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Has Modifiers")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets whether this use any keyboard modfiier keys.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetHasModifiers : ActionElementMapGetBoolAction {

        /// <summary>
        /// Succeeds whether the flag is true or false, so branching must read the stored bool
        /// rather than the task status.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.hasModifiers);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
