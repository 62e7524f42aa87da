/*
 * Base for tasks that yield a RewiredObject: the subclass's result goes through UpdateStoreValue
 * into the shared variable that other tasks read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetRewiredObject actions should implement this.
    /// </summary>
    public abstract class GetRewiredObjectAction : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a variable.")]
        public SharedRewiredObject storeValue;

        protected GetRewiredObjectAction() {}

        /// <summary>
        /// Creates a fresh shared variable, so a reset task holds no object from an earlier run.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = new SharedRewiredObject();
        }

        public void UpdateStoreValue(RewiredObject value) {
            storeValue.Value = value;
        }
    }
}
