/*
 * Base for float-producing tasks: a subclass passes its result to UpdateStoreValue, which writes
 * it into the shared float that other tasks read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetFloat actions should implement this.
    /// </summary>
    public abstract class GetFloatAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a float variable.")]
        public global::BehaviorDesigner.Runtime.SharedFloat storeValue;

        /// <summary>
        /// Inspector option that starts true and is set back to true by OnReset.
        /// </summary>
        public bool everyFrame = true;

        protected GetFloatAction() {}

        /// <summary>
        /// Swaps in a new shared float holding 0 in place of any variable held before.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = 0f;
            everyFrame = true;
        }

        public void UpdateStoreValue(float value) {
            storeValue.Value = value;
        }
    }
}
