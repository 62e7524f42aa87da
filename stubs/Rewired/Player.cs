// Stand-in for Rewired (Rewired): Player (actions read from input the start or a test sets, and from its controllers' maps), its controller/map helpers, InputAction and InputBehavior.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired.Utils;

namespace Rewired
{
    public class InputAction
    {
        internal InputAction(int id, string name, InputActionType type, string descriptiveName, int behaviorId)
        {
            this.id = id; this.name = name; this.type = type; this.descriptiveName = descriptiveName ?? name; this.behaviorId = behaviorId;
        }
        public int id { get; private set; }
        public string name { get; private set; }
        public string descriptiveName { get; set; }
        public InputActionType type { get; private set; }
        public int behaviorId { get; set; }
    }

    /// <summary>Per-player tuning of how actions read: the button dead zone decides when an axis counts as pressed, and the
    /// axis sensitivities scale GetAxis (not GetAxisRaw) for values coming from joysticks, custom controllers and the mouse.</summary>
    public class InputBehavior
    {
        internal InputBehavior(int id, string name) { this.id = id; this.name = name; }
        public int id { get; private set; }
        public string name { get; private set; }

        public float buttonDeadZone = 0.5f;
        /// <summary>
        /// The double-press, short-press, long-press and down-buffer fields are stored and copied
        /// but never read by this stub, so they change nothing about how buttons report.
        /// </summary>
        public float buttonDoublePressSpeed = 0.3f;
        public float buttonShortPressTime = 0.25f;
        public float buttonShortPressExpiresIn;
        public float buttonLongPressTime = 1f;
        public float buttonLongPressExpiresIn;
        public float buttonDownBuffer;
        /// <summary>
        /// The digital-axis fields are never read here, so an axis bound to keys or buttons jumps
        /// straight between 0 and ±1. In Rewired, digital axis simulation instead ramps the value
        /// toward its target at the gravity and sensitivity rates.
        /// </summary>
        public bool digitalAxisSimulation = true;
        public float digitalAxisGravity = 3f;
        public float digitalAxisSensitivity = 3f;
        public bool digitalAxisSnap = true;
        public bool digitalAxisInstantReverse;
        public float joystickAxisSensitivity = 1f;
        public float customControllerAxisSensitivity = 1f;
        public float mouseXYAxisSensitivity = 1f;
        public float mouseOtherAxisSensitivity = 1f;
        /// <summary>
        /// The mouse axis modes and the XY delta calculation are never read in this stub, so mouse
        /// values pass through unchanged. Rewired uses these settings to shape mouse input.
        /// </summary>
        public MouseXYAxisMode mouseXYAxisMode = MouseXYAxisMode.Analog;
        public MouseOtherAxisMode mouseOtherAxisMode = MouseOtherAxisMode.Analog;
        public MouseXYAxisDeltaCalc mouseXYAxisDeltaCalc = MouseXYAxisDeltaCalc.Pixel;

        internal InputBehavior Copy() { return (InputBehavior)MemberwiseClone(); }

        internal float Sensitivity(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Joystick: return joystickAxisSensitivity;
                case ControllerType.Custom: return customControllerAxisSensitivity;
                // Every mouse axis gets mouseXYAxisSensitivity here, the wheel and other non-XY
                // axes included. Rewired applies mouseOtherAxisSensitivity to mouse axes other
                // than X and Y.
                case ControllerType.Mouse: return mouseXYAxisSensitivity;
                default: return 1f;
            }
        }
    }

    /// <summary>A player. Every read is computed from two sources at the current frame (Time.frameCount) and the one before:
    /// values set directly on the player (SetButton/SetAxis) and the enabled maps of the controllers assigned to it.</summary>
    public class Player
    {
        readonly Dictionary<int, InputChannel> direct = new Dictionary<int, InputChannel>();
        readonly Dictionary<int, InputBehavior> behaviors = new Dictionary<int, InputBehavior>();

        internal Player(int id, string name, string descriptiveName)
        {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName ?? name;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public string descriptiveName { get; set; }
        public ControllerHelper controllers { get; private set; }

        // ---- input set by the start or a test (takes effect from the next frame) ----
        public void SetButton(string actionName, bool pressed) { SetAxis(actionName, pressed ? 1f : 0f); }
        public void SetButton(int actionId, bool pressed) { SetAxis(actionId, pressed ? 1f : 0f); }
        public void SetNegativeButton(string actionName, bool pressed) { SetAxis(actionName, pressed ? -1f : 0f); }
        public void SetNegativeButton(int actionId, bool pressed) { SetAxis(actionId, pressed ? -1f : 0f); }
        public void SetAxis(string actionName, float value) { SetAxis(ReInput.mapping.EnsureAction(actionName).id, value); }
        /// <summary>
        /// Rewired's Player has no setter for an action's value; outside input reaches it through a
        /// custom controller. This stub stores the clamped value on the player itself, where Value
        /// weighs it against every binding.
        /// </summary>
        public void SetAxis(int actionId, float value)
        {
            ReInput.mapping.EnsureAction(actionId);
            if (!direct.TryGetValue(actionId, out var channel)) direct[actionId] = channel = new InputChannel();
            channel.Set(Mathf.Clamp(value, -1f, 1f));
        }
        /// <summary>Releases every button and centres every axis set directly on this player.</summary>
        public void ClearInput() { foreach (var c in direct.Values) if (c.Latest != 0f) c.Set(0f); }

        // ---- buttons ----
        public bool GetButton(int actionId) { return Pressed(actionId, Now); }
        public bool GetButton(string actionName) { return Pressed(Id(actionName), Now); }
        public bool GetButtonDown(int actionId) { return Pressed(actionId, Now) && !Pressed(actionId, Now - 1); }
        public bool GetButtonDown(string actionName) { return GetButtonDown(Id(actionName)); }
        public bool GetButtonUp(int actionId) { return !Pressed(actionId, Now) && Pressed(actionId, Now - 1); }
        public bool GetButtonUp(string actionName) { return GetButtonUp(Id(actionName)); }
        public bool GetButtonPrev(int actionId) { return Pressed(actionId, Now - 1); }
        public bool GetButtonPrev(string actionName) { return GetButtonPrev(Id(actionName)); }

        public bool GetNegativeButton(int actionId) { return NegativePressed(actionId, Now); }
        public bool GetNegativeButton(string actionName) { return NegativePressed(Id(actionName), Now); }
        public bool GetNegativeButtonDown(int actionId) { return NegativePressed(actionId, Now) && !NegativePressed(actionId, Now - 1); }
        public bool GetNegativeButtonDown(string actionName) { return GetNegativeButtonDown(Id(actionName)); }
        public bool GetNegativeButtonUp(int actionId) { return !NegativePressed(actionId, Now) && NegativePressed(actionId, Now - 1); }
        public bool GetNegativeButtonUp(string actionName) { return GetNegativeButtonUp(Id(actionName)); }
        public bool GetNegativeButtonPrev(int actionId) { return NegativePressed(actionId, Now - 1); }
        public bool GetNegativeButtonPrev(string actionName) { return GetNegativeButtonPrev(Id(actionName)); }

        public bool GetAnyButton() { return Actions().Any(a => Pressed(a, Now)); }
        public bool GetAnyButtonDown() { return Actions().Any(a => Pressed(a, Now) && !Pressed(a, Now - 1)); }
        public bool GetAnyButtonUp() { return Actions().Any(a => !Pressed(a, Now) && Pressed(a, Now - 1)); }
        public bool GetAnyButtonPrev() { return Actions().Any(a => Pressed(a, Now - 1)); }
        public bool GetAnyNegativeButton() { return Actions().Any(a => NegativePressed(a, Now)); }
        public bool GetAnyNegativeButtonDown() { return Actions().Any(a => NegativePressed(a, Now) && !NegativePressed(a, Now - 1)); }
        public bool GetAnyNegativeButtonUp() { return Actions().Any(a => !NegativePressed(a, Now) && NegativePressed(a, Now - 1)); }
        public bool GetAnyNegativeButtonPrev() { return Actions().Any(a => NegativePressed(a, Now - 1)); }

        // ---- axes ----
        public float GetAxis(int actionId) { return Value(actionId, Now, true); }
        public float GetAxis(string actionName) { return Value(Id(actionName), Now, true); }
        public float GetAxisPrev(int actionId) { return Value(actionId, Now - 1, true); }
        public float GetAxisPrev(string actionName) { return Value(Id(actionName), Now - 1, true); }
        public float GetAxisRaw(int actionId) { return Value(actionId, Now, false); }
        public float GetAxisRaw(string actionName) { return Value(Id(actionName), Now, false); }
        public float GetAxisRawPrev(int actionId) { return Value(actionId, Now - 1, false); }
        public float GetAxisRawPrev(string actionName) { return Value(Id(actionName), Now - 1, false); }
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) { return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId)); }
        public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName) { return new Vector2(GetAxis(xAxisActionName), GetAxis(yAxisActionName)); }

        // ---- input behaviors ----
        public InputBehavior GetInputBehavior(int behaviorId)
        {
            if (behaviors.TryGetValue(behaviorId, out var b)) return b;
            var template = ReInput.mapping.GetInputBehavior(behaviorId);
            return template == null ? null : behaviors[behaviorId] = template.Copy();
        }
        public InputBehavior GetInputBehavior(string behaviorName)
        {
            var template = ReInput.mapping.GetInputBehavior(behaviorName);
            return template == null ? null : GetInputBehavior(template.id);
        }

        // ---- computing ----
        static int Now { get { return Time.frameCount; } }
        static int Id(string actionName) { var a = ReInput.mapping.GetAction(actionName); return a != null ? a.id : -1; }
        static IEnumerable<int> Actions() { return ReInput.mapping.ActionIds(); }

        InputBehavior BehaviorFor(int actionId)
        {
            var action = ReInput.mapping.GetAction(actionId);
            return GetInputBehavior(action != null ? action.behaviorId : 0) ?? GetInputBehavior(0);
        }

        bool Pressed(int actionId, int frame) { return actionId >= 0 && Value(actionId, frame, false) > DeadZone(actionId); }
        bool NegativePressed(int actionId, int frame) { return actionId >= 0 && Value(actionId, frame, false) < -DeadZone(actionId); }
        float DeadZone(int actionId) { var b = BehaviorFor(actionId); return b != null ? b.buttonDeadZone : 0.5f; }

        /// <summary>The action's value: the strongest of the direct value and every enabled binding on an assigned controller.</summary>
        float Value(int actionId, int frame, bool calibrated)
        {
            if (actionId < 0) return 0f;
            float best = direct.TryGetValue(actionId, out var channel) ? channel.At(frame) : 0f;
            var behavior = calibrated ? BehaviorFor(actionId) : null;
            foreach (var map in controllers.maps.list)
            {
                if (!map.enabled || map.controller == null || !controllers.ContainsController(map.controller)) continue;
                foreach (var aem in map.AllMaps)
                {
                    if (aem.actionId != actionId) continue;
                    float v = aem.ValueAt(frame);
                    if (behavior != null && aem.elementType == ControllerElementType.Axis) v *= behavior.Sensitivity(map.controller.type);
                    if (Mathf.Abs(v) > Mathf.Abs(best)) best = v;
                }
            }
            // The result is clamped to -1..1 even for mouse axes, which in Rewired can report
            // movement deltas beyond that range.
            return Mathf.Clamp(best, -1f, 1f);
        }

        public override string ToString() { return name + " (" + id + ")"; }

        /// <summary>The controllers assigned to a player, and its maps.</summary>
        public sealed class ControllerHelper
        {
            readonly Player player;
            readonly List<Controller> assigned = new List<Controller>();

            internal ControllerHelper(Player player) { this.player = player; maps = new MapHelper(this); }

            public MapHelper maps { get; private set; }

            public bool hasKeyboard
            {
                get { return assigned.Contains(ReInput.controllers.Keyboard); }
                set { if (value) AddController(ReInput.controllers.Keyboard, false); else RemoveController(ReInput.controllers.Keyboard); }
            }
            public bool hasMouse
            {
                get { return assigned.Contains(ReInput.controllers.Mouse); }
                set { if (value) AddController(ReInput.controllers.Mouse, false); else RemoveController(ReInput.controllers.Mouse); }
            }
            public Keyboard Keyboard { get { return hasKeyboard ? ReInput.controllers.Keyboard : null; } }
            public Mouse Mouse { get { return hasMouse ? ReInput.controllers.Mouse : null; } }
            public IList<Joystick> Joysticks { get { return assigned.OfType<Joystick>().ToList(); } }
            public int joystickCount { get { return assigned.OfType<Joystick>().Count(); } }
            public IList<CustomController> CustomControllers { get { return assigned.OfType<CustomController>().ToList(); } }
            public int customControllerCount { get { return assigned.OfType<CustomController>().Count(); } }
            public IEnumerable<Controller> Controllers { get { return assigned.ToList(); } }
            public int controllerCount { get { return assigned.Count; } }

            public bool ContainsController(Controller controller) { return controller != null && assigned.Contains(controller); }
            public bool ContainsController(ControllerType controllerType, int controllerId) { return GetController(controllerType, controllerId) != null; }
            public Controller GetController(ControllerType controllerType, int controllerId) { return assigned.FirstOrDefault(c => c.type == controllerType && c.id == controllerId); }

            /// <summary>Assigns a controller; it gets the default maps of its type. Joysticks can be taken away from other players.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null || assigned.Contains(controller)) return;
                if (removeFromOtherPlayers)
                    foreach (var other in ReInput.players.AllPlayers)
                        if (other != player) other.controllers.RemoveController(controller);
                assigned.Add(controller);
                maps.LoadDefaults(controller);
            }
            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
            {
                AddController(ReInput.controllers.GetController(controllerType, controllerId), removeFromOtherPlayers);
            }

            public bool RemoveController(Controller controller)
            {
                if (controller == null || !assigned.Remove(controller)) return false;
                maps.list.RemoveAll(m => m.controller == controller);
                return true;
            }
            public bool RemoveController(ControllerType controllerType, int controllerId) { return RemoveController(GetController(controllerType, controllerId)); }

            /// <summary>The assigned controller that last produced input (null when none has).</summary>
            public Controller GetLastActiveController()
            {
                return assigned.Where(c => c.lastActiveStamp > 0).OrderByDescending(c => c.lastActiveStamp).FirstOrDefault();
            }

            /// <summary>The player's controller maps, switched on and off by category (and layout).</summary>
            public sealed class MapHelper
            {
                readonly ControllerHelper owner;
                internal readonly List<ControllerMap> list = new List<ControllerMap>();

                internal MapHelper(ControllerHelper owner) { this.owner = owner; }

                /// <summary>Adds an empty map for one of the player's controllers (bindings are then created on it).</summary>
                public ControllerMap AddMap(Controller controller, string categoryName, string layoutName = "Default", bool enabled = true)
                {
                    var map = new ControllerMap(controller, controller.type, categoryName, layoutName, enabled);
                    list.Add(map);
                    return map;
                }

                internal void LoadDefaults(Controller controller)
                {
                    foreach (var template in ReInput.mapping.DefaultMaps(controller.type)) list.Add(template.CopyFor(controller));
                }

                public IEnumerable<ControllerMap> GetAllMaps() { return list.ToList(); }
                public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType) { return list.Where(m => m.controllerType == controllerType).ToList(); }
                public IList<ControllerMap> GetMaps(ControllerType controllerType, int controllerId) { return list.Where(m => m.controllerType == controllerType && m.controllerId == controllerId).ToList(); }
                public IList<ControllerMap> GetMaps(Controller controller) { return list.Where(m => m.controller == controller).ToList(); }
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    return list.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryName == categoryName && m.layoutName == layoutName);
                }
                public ControllerMap GetMap(int mapId) { return list.FirstOrDefault(m => m.id == mapId); }

                public void SetMapsEnabled(bool state, string categoryName) { foreach (var m in list) if (m.categoryName == categoryName) m.enabled = state; }
                public void SetMapsEnabled(bool state, int categoryId) { foreach (var m in list) if (m.categoryId == categoryId) m.enabled = state; }
                public void SetMapsEnabled(bool state, string categoryName, string layoutName) { foreach (var m in list) if (m.categoryName == categoryName && m.layoutName == layoutName) m.enabled = state; }
                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName) { foreach (var m in list) if (m.controllerType == controllerType && m.categoryName == categoryName) m.enabled = state; }

                public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId, bool skipDisabledMaps) { return Search(null, actionId, skipDisabledMaps); }
                public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName, bool skipDisabledMaps) { return Search(null, ActionId(actionName), skipDisabledMaps); }
                public IEnumerable<ActionElementMap> ElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return Search(controller, actionId, skipDisabledMaps); }
                public IEnumerable<ActionElementMap> ElementMapsWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) { return Search(null, actionId, skipDisabledMaps).Where(a => a.controllerMap.controllerType == controllerType); }
                public IEnumerable<ActionElementMap> ButtonMapsWithAction(int actionId, bool skipDisabledMaps) { return Search(null, actionId, skipDisabledMaps).Where(a => a.elementType == ControllerElementType.Button); }
                public IEnumerable<ActionElementMap> ButtonMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return Search(controller, actionId, skipDisabledMaps).Where(a => a.elementType == ControllerElementType.Button); }
                public IEnumerable<ActionElementMap> AxisMapsWithAction(int actionId, bool skipDisabledMaps) { return Search(null, actionId, skipDisabledMaps).Where(a => a.elementType == ControllerElementType.Axis); }
                public IEnumerable<ActionElementMap> AxisMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return Search(controller, actionId, skipDisabledMaps).Where(a => a.elementType == ControllerElementType.Axis); }

                public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabledMaps) { return Search(null, actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps) { return Search(null, ActionId(actionName), skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return Search(controller, actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstElementMapWithAction(Controller controller, string actionName, bool skipDisabledMaps) { return Search(controller, ActionId(actionName), skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps) { return ElementMapsWithAction(controllerType, actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstButtonMapWithAction(int actionId, bool skipDisabledMaps) { return ButtonMapsWithAction(actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstButtonMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return ButtonMapsWithAction(controller, actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstAxisMapWithAction(int actionId, bool skipDisabledMaps) { return AxisMapsWithAction(actionId, skipDisabledMaps).FirstOrDefault(); }
                public ActionElementMap GetFirstAxisMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) { return AxisMapsWithAction(controller, actionId, skipDisabledMaps).FirstOrDefault(); }

                /// <summary>The binding with this id in any of the player's maps.</summary>
                public ActionElementMap GetElementMap(int actionElementMapId)
                {
                    foreach (var m in list) { var a = m.GetElementMap(actionElementMapId); if (a != null) return a; }
                    return null;
                }

                static int ActionId(string actionName) { var a = ReInput.mapping.GetAction(actionName); return a != null ? a.id : -1; }

                IEnumerable<ActionElementMap> Search(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    return list.Where(m => m.controller != null && owner.ContainsController(m.controller)
                            && (controller == null || m.controller == controller) && (!skipDisabledMaps || m.enabled))
                        .SelectMany(m => m.ElementMapsWithAction(actionId)).ToList();
                }
            }
        }
    }
}
