/*
 * Copies the shared bool named value into the ActionElementMap's enabled property each time
 * DoUpdate runs, then reports Success; it reads and stores nothing else.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Set Enabled")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Sets whether the the Action Element Map is enabled. Disabled maps will never return input.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapSetEnabled : ActionElementMapAction {

        /// <summary>
        /// Read on every run, so a change to this shared variable takes effect the next time the
        /// task updates.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("The value to set.")] public global::BehaviorDesigner.Runtime.SharedBool value;

        public override void OnReset() {
            base.OnReset();
            // After a reset the task writes false, so an unconfigured task sets enabled to false.
            value = false;
        }

        /// <summary>
        /// Succeeds unconditionally once the assignment returns.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            this.ActionElementMap.enabled = value.Value;
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
