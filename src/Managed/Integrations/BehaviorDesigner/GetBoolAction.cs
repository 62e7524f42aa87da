/*
 * Base for bool-producing tasks: a subclass computes its result in DoUpdate and hands it to
 * UpdateStoreValue, which writes it into the shared bool that other tasks can read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetBool actions should implement this.
    /// </summary>
    public abstract class GetBoolAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a boolean variable.")]
        public global::BehaviorDesigner.Runtime.SharedBool storeValue;

        protected GetBoolAction() {}

        /// <summary>
        /// Replaces the field with a new shared bool holding false, in place of whatever variable
        /// it held before.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = false;
        }

        public void UpdateStoreValue(bool value) {
            storeValue.Value = value;
        }
    }
}
