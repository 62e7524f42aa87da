/*
 * Base for list-producing tasks: a subclass fills workingList during its update, then calls
 * UpdateStoreValue, which copies those items into the shared list and empties workingList for the
 * next run.
 */
using System;
using System.Collections.Generic;

namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetRewiredObjectList actions should implement this.
    /// </summary>
    public abstract class GetRewiredObjectListAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a list variable.")]
        public SharedRewiredObjectList storeValue;

        /// <summary>
        /// Scratch buffer for the subclass to fill; OnAwake and OnReset each create a new one.
        /// </summary>
        protected List<object> workingList;

        protected GetRewiredObjectListAction() {}

        public override void OnAwake() {
            base.OnAwake();
            workingList = new List<Object>();
        }

        public override void OnReset() {
            base.OnReset();
            storeValue = new SharedRewiredObjectList();
            workingList = new List<object>();
        }

        public void UpdateStoreValue() {
            // Clearing first makes the shared list hold only this run's items: three left from the
            // last run plus two gathered now leave two, not five.
            storeValue.Value.Clear();
            for (int i = 0; i < workingList.Count; i++) {
                storeValue.Value.Add(workingList[i]);
            }
            // Emptying the buffer keeps this run's items from being copied again on the next call.
            workingList.Clear();
        }
    }
}
