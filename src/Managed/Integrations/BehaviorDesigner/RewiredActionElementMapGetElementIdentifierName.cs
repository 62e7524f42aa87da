/*
 * Copies the ActionElementMap's element identifier name into the task's string result through the
 * inherited UpdateStoreValue, then reports Success; the result variable and its reset come from
 * ActionElementMapGetStringAction.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Element Identifier Name")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the name of the element identifier bound to the Action. For split axes, this will return the Positive or Negative name or the Descriptive Name with a +/- suffix.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetElementIdentifierName : ActionElementMapGetStringAction {

        /// <summary>
        /// Passes the name on as returned, with no check for empty text, and reports Success either
        /// way, so callers must test the stored string themselves.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.elementIdentifierName);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
