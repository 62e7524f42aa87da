using BehaviorDesigner.Runtime.Tasks;

namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// Abstract Base Class for BehaviorDesigner conditionals.
    /// Adds support to abort the task if variables are not involved.
    /// </summary>
    public abstract class BaseConditional : Conditional {

        protected BaseConditional() {}

        /// <summary>
        /// This is the same gate as BaseAction: a failed ValidateVars returns Failure before
        /// DoUpdate runs, so subclasses can assume their inputs are valid.
        /// </summary>
        public override TaskStatus OnUpdate() {
            if(!ValidateVars()) return TaskStatus.Failure;
            return DoUpdate();
        }

        protected abstract TaskStatus DoUpdate();

        protected virtual bool ValidateVars() {
            return true;
        }
    }
}
