/*
 * Base for string-producing tasks: a subclass passes its result to UpdateStoreValue, which writes
 * it into the shared string that other tasks read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetString actions should implement this.
    /// </summary>
    public abstract class GetStringAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a string variable.")]
        public global::BehaviorDesigner.Runtime.SharedString storeValue;

        protected GetStringAction() {}

        /// <summary>
        /// Resets to a new shared string holding the empty string rather than null.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = string.Empty;
        }

        public void UpdateStoreValue(string value) {
            storeValue.Value = value;
        }
    }
}
