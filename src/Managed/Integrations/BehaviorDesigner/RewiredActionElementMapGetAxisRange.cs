/*
 * Reads the axis range from the task's ActionElementMap and stores it as an int in its own shared
 * variable, returning Success on each update that reaches DoUpdate.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Axis Range")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the range of the axis.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetAxisRange : ActionElementMapAction {

        /// <summary>
        /// A shared int rather than an enum variable, so the result is kept as the AxisRange
        /// value's underlying integer.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a variable.")] public global::BehaviorDesigner.Runtime.SharedInt storeValue;

        public override void OnReset() {
            base.OnReset();
            storeValue = 0;
        }

        /// <summary>
        /// Reports Success whatever value is read.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.axisRange);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        protected void UpdateStoreValue(AxisRange newValue) {
            // Every write stores the cast integer, so readers must compare storeValue with integer
            // values of AxisRange.
            if(!newValue.Equals(storeValue.Value)) storeValue.Value = (int)newValue;
        }
    }
}
