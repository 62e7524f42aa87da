namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// Abstract Base Class for BehaviorDesigner actions.
    /// Adds support to abort the task if variables are not involved.
    /// </summary>
    public abstract class BaseAction : global::BehaviorDesigner.Runtime.Tasks.Action {

        protected BaseAction() {}

        /// <summary>
        /// Runs DoUpdate only after ValidateVars passes. A false result fails the task for this
        /// tick, and no stored value is written.
        /// </summary>
        public override global::BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate() {
            if(!ValidateVars()) return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract global::BehaviorDesigner.Runtime.Tasks.TaskStatus DoUpdate();

        /// <summary>
        /// Override this to reject missing inputs. The default accepts everything.
        /// </summary>
        protected virtual bool ValidateVars() {
            return true;
        }
    }
}
