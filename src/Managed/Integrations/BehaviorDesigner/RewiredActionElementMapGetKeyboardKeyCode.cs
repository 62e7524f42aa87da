/*
 * Reads the ActionElementMap's keyboardKeyCode, a Rewired KeyboardKeyCode, and stores it as an int
 * in its own shared variable, writing only when the integer differs, and returns Success on each
 * update that reaches DoUpdate.
 */
using UnityEngine;
using System;

namespace Rewired.Integration.BehaviorDesigner {

    [global::BehaviorDesigner.Runtime.Tasks.TaskCategory("Rewired/Action Element Map/Properties")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskName("Get Keyboard Key Code")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskDescription("Gets the keyboard key code. Only used for keyboard bindings. Returns Rewired.KeyboardKeyCode value.")]
    [global::BehaviorDesigner.Runtime.Tasks.TaskIcon("Assets/Rewired/Integration/BehaviorDesigner/icon.png")]
    public class RewiredActionElementMapGetKeyboardKeyCode : ActionElementMapAction {

        /// <summary>
        /// A shared int, so the key is kept as the KeyboardKeyCode value's integer, not as a
        /// UnityEngine.KeyCode.
        /// </summary>
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a variable.")] public global::BehaviorDesigner.Runtime.SharedInt storeValue;

        public override void OnReset() {
            base.OnReset();
            storeValue = 0;
        }

        /// <summary>
        /// Reports Success whatever key code is read.
        /// </summary>
        protected override global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate() {
            UpdateStoreValue(this.ActionElementMap.keyboardKeyCode);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        protected void UpdateStoreValue(KeyboardKeyCode newValue) {
            // Writes only on change: if storeValue already holds 7 and the new key casts to 7, the
            // shared variable is left untouched.
            if((int)newValue != storeValue.Value) storeValue.Value = (int)newValue;
        }
    }
}
