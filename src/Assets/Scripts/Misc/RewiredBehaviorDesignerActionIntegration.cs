/*
 * Defines, in the Rewired Behavior Designer integration namespace, a comparison-operator enum and
 * a static class of string constants. The constants hold an editor icon path and slash-separated
 * category paths, each nested under the base "Rewired" category.
 */
using UnityEngine;
using Rewired;
using Rewired.Integration.BehaviorDesigner;
using BehaviorDesigner.Runtime.Tasks;

namespace Rewired.Integration.BehaviorDesigner {

    /// <summary>
    /// None is the first member, so a default CompareOperation is None.
    /// </summary>
    public enum CompareOperation {
        None,
        LessThan,
        LessThanOrEqualTo,
        EqualTo,
        NotEqualTo,
        GreaterThanOrEqualTo,
        GreaterThan
    }

    /// <summary>
    /// Use this to define any constant values used among the actions.
    /// </summary>
    public static class Consts {
        public const string taskIconPath = "Assets/Rewired/Integration/BehaviorDesigner/icon.png";
        public const string taskCategory_base = "Rewired";
        public const string taskCategory_reInput = "Rewired/ReInput";
        public const string taskCategory_player = "Rewired/Player";
        public const string taskCategory_events = "Rewired/Events";
        public const string taskCategory_controller = "Rewired/Controller";
        public const string taskCategory_controllerProperties = "Rewired/Controller/Properties";
        public const string taskCategory_controllerInput = "Rewired/Controller/Input";
        public const string taskCategory_controllerMisc = "Rewired/Controller/Misc";
    }
}
