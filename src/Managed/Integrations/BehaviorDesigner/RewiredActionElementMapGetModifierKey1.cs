/*
 * Reads the ActionElementMap's modifierKey1 and stores it as an int in its own shared variable,
 * returning Success on each update that reaches DoUpdate.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Modifier Key 1")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the first keyboard modifier key.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetModifierKey1 : ActionElementMapAction {

        /// <summary>
        /// A shared int rather than an enum variable, so the result is kept as the ModifierKey
        /// value's underlying integer.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a variable.")] public global::BehaviorDesigner.Runtime.SharedInt storeValue;

        public override void OnReset() {
            base.OnReset();
            storeValue = 0;
        }

        /// <summary>
        /// Reports Success whatever modifier is read.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.modifierKey1);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        protected void UpdateStoreValue(ModifierKey newValue) {
            // Every write stores the cast integer, so readers must compare storeValue with integer
            // values of ModifierKey.
            if(!newValue.Equals(storeValue.Value)) storeValue.Value = (int)newValue;
        }
    }
}
