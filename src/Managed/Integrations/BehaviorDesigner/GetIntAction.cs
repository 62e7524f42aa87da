/*
 * Base for int-producing tasks: a subclass hands its result to UpdateStoreValue, which writes it
 * into the shared int that other tasks read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetInt actions should implement this.
    /// </summary>
    public abstract class GetIntAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in an int variable.")]
        public global::BehaviorDesigner.Runtime.SharedInt storeValue;

        protected GetIntAction() {}

        /// <summary>
        /// Swaps in a new shared int holding 0 in place of any variable held before.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = 0;
        }

        public void UpdateStoreValue(int value) {
            storeValue.Value = value;
        }
    }
}
