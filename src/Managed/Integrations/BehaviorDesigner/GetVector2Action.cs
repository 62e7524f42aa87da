/*
 * Base for Vector2-producing tasks: a subclass passes its result to UpdateStoreValue, which writes
 * it into the shared Vector2 that other tasks read.
 */
namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// All GetVector2 actions should implement this.
    /// </summary>
    public abstract class GetVector2Action : BaseAction {

        [global::BehaviorDesigner.Runtime.Tasks.RequiredField]
        [global::BehaviorDesigner.Runtime.Tasks.Tooltip("Store the result in a Vector2 variable.")]
        public global::BehaviorDesigner.Runtime.SharedVector2 storeValue;

        /// <summary>
        /// Inspector option that starts true and is set back to true by OnReset.
        /// </summary>
        public bool everyFrame = true;

        protected GetVector2Action() {}

        /// <summary>
        /// Swaps in a new shared Vector2 holding zero in place of any variable held before.
        /// </summary>
        public override void OnReset() {
            base.OnReset();
            storeValue = UnityEngine.Vector2.zero;
            everyFrame = true;
        }

        public void UpdateStoreValue(UnityEngine.Vector2 value) {
            storeValue.Value = value;
        }
    }
}
