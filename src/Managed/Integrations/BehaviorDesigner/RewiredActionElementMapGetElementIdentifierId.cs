/*
 * Copies the ActionElementMap's element identifier id into the task's int result through the
 * inherited UpdateStoreValue, then reports Success; the result variable and its reset come from
 * ActionElementMapGetIntAction.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Element Identifier Id")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the controller element identifier id bound to the Action.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetElementIdentifierId : ActionElementMapGetIntAction {

        /// <summary>
        /// Reports Success whatever id is read, so a tree branching on the id must test the stored
        /// value itself.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.elementIdentifierId);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
