/*
 * Copies the shared bool named value into the ActionElementMap's invert property each time
 * DoUpdate runs, then reports Success; it reads and stores nothing else.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Set Invert")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Sets whether the axis inverted.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapSetInvert : ActionElementMapAction {

        /// <summary>
        /// Read on every run, so a change to this shared variable takes effect on the next update.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("The value to set.")] public global::BehaviorDesigner.Runtime.SharedBool value;

        public override void OnReset() {
            base.OnReset();
            // After a reset the task writes false, so invert is cleared unless a value is set.
            value = false;
        }

        /// <summary>
        /// Succeeds unconditionally once the assignment returns.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            this.ActionElementMap.invert = value.Value;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
