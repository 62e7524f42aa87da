// Stand-in for Rewired (Rewired): controllers (keyboard, mouse, joysticks, custom) holding element states, controller maps and their action element maps (bindings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Rewired.Utils;

namespace Rewired
{
    /// <summary>A device with elements (axes and buttons) by element identifier id. The start or a test sets element values;
    /// players read them through the maps of the controllers assigned to them.</summary>
    public abstract class Controller
    {
        readonly Dictionary<int, InputChannel> elements = new Dictionary<int, InputChannel>();
        internal float lastActiveTime = -1f;
        internal int lastActiveStamp;

        protected Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            enabled = true;
        }

        public int id { get; internal set; }
        public string name { get; private set; }
        public ControllerType type { get; private set; }
        public bool isConnected { get; internal set; }
        public bool enabled { get; set; }
        public abstract int buttonCount { get; }
        public virtual int axisCount { get { return 0; } }

        /// <summary>The element identifier ids of this controller's elements.</summary>
        public abstract IEnumerable<int> ElementIdentifierIds { get; }
        internal abstract ControllerElementType ElementTypeOf(int elementIdentifierId);
        internal abstract string ElementNameOf(int elementIdentifierId);
        internal abstract int ElementIndexOf(int elementIdentifierId);

        // ---- input set by the start or a test ----
        public void SetButtonValueById(int elementIdentifierId, bool pressed) { SetElementValue(elementIdentifierId, pressed ? 1f : 0f); }
        public void SetAxisValueById(int elementIdentifierId, float value) { SetElementValue(elementIdentifierId, Mathf.Clamp(value, -1f, 1f)); }

        internal void SetElementValue(int elementIdentifierId, float value)
        {
            if (!elements.TryGetValue(elementIdentifierId, out var channel)) elements[elementIdentifierId] = channel = new InputChannel();
            channel.Set(value);
            if (value != 0f) ReInput.MarkActive(this);
        }

        internal float ElementValue(int elementIdentifierId, int frame)
        {
            if (!enabled) return 0f;
            return elements.TryGetValue(elementIdentifierId, out var channel) ? channel.At(frame) : 0f;
        }

        // ---- reads ----
        public bool GetButtonById(int elementIdentifierId) { return ElementValue(elementIdentifierId, Time.frameCount) != 0f; }
        public bool GetButtonDownById(int elementIdentifierId) { return GetButtonById(elementIdentifierId) && ElementValue(elementIdentifierId, Time.frameCount - 1) == 0f; }

        public bool GetAnyButton() { return Buttons().Any(e => ElementValue(e, Time.frameCount) != 0f); }
        public bool GetAnyButtonDown() { return Buttons().Any(e => ElementValue(e, Time.frameCount) != 0f && ElementValue(e, Time.frameCount - 1) == 0f); }
        public bool GetAnyButtonUp() { return Buttons().Any(e => ElementValue(e, Time.frameCount) == 0f && ElementValue(e, Time.frameCount - 1) != 0f); }

        IEnumerable<int> Buttons() { return elements.Keys.Where(e => ElementTypeOf(e) == ControllerElementType.Button).ToList(); }

        public override string ToString() { return name + " (" + type + " " + id + ")"; }
    }

    /// <summary>A controller laid out as axes (element ids 0..axisCount-1) followed by buttons.</summary>
    public abstract class ControllerWithAxes : Controller
    {
        readonly int axes, buttons;
        readonly string[] names;

        protected ControllerWithAxes(int id, string name, ControllerType type, int axisCount, int buttonCount, string[] elementNames)
            : base(id, name, type)
        {
            axes = axisCount;
            buttons = buttonCount;
            names = elementNames;
        }

        public override int axisCount { get { return axes; } }
        public override int buttonCount { get { return buttons; } }
        public override IEnumerable<int> ElementIdentifierIds { get { return Enumerable.Range(0, axes + buttons); } }
        public float GetAxis(int axisIndex) { return axisIndex >= 0 && axisIndex < axes ? ElementValue(axisIndex, Time.frameCount) : 0f; }
        public bool GetButton(int buttonIndex) { return GetButtonById(axes + buttonIndex); }
        public bool GetButtonDown(int buttonIndex) { return GetButtonDownById(axes + buttonIndex); }
        public void SetButton(int buttonIndex, bool pressed) { SetButtonValueById(axes + buttonIndex, pressed); }
        public void SetAxis(int axisIndex, float value) { SetAxisValueById(axisIndex, value); }

        internal override ControllerElementType ElementTypeOf(int e) { return e < axes ? ControllerElementType.Axis : ControllerElementType.Button; }
        internal override int ElementIndexOf(int e) { return e < axes ? e : e - axes; }
        internal override string ElementNameOf(int e)
        {
            if (names != null && e >= 0 && e < names.Length && names[e] != null) return names[e];
            return e < axes ? "Axis " + e : "Button " + (e - axes);
        }
    }

    public sealed class Joystick : ControllerWithAxes
    {
        readonly float[] motorLevels, motorUntil;

        public Joystick(int id, string name, int axisCount = 6, int buttonCount = 20, int vibrationMotorCount = 2)
            : base(id, name, ControllerType.Joystick, axisCount, buttonCount, null)
        {
            motorLevels = new float[vibrationMotorCount];
            motorUntil = new float[vibrationMotorCount];
        }

        readonly System.Collections.Generic.Dictionary<System.Type, object> extensions = new System.Collections.Generic.Dictionary<System.Type, object>();
        /// <summary>The controller's special features (a DualShock 4's light bar); null when it has none. Stand-in only: AddExtension gives one.</summary>
        public T GetExtension<T>() where T : class { return extensions.TryGetValue(typeof(T), out var e) ? (T)e : null; }
        public T AddExtension<T>() where T : class, new() { var e = new T(); extensions[typeof(T)] = e; return e; }

        public int vibrationMotorCount { get { return motorLevels.Length; } }
        public bool supportsVibration { get { return motorLevels.Length > 0; } }

        /// <summary>Runs a motor at a level (0..1); with a duration it stops by itself after that many seconds.</summary>
        public void SetVibration(int motorIndex, float motorLevel) { SetVibration(motorIndex, motorLevel, 0f); }
        /// <summary>
        /// This stub only records the clamped level and the time it ends, for GetVibration to
        /// report, and no device vibrates. Rewired sends the level to the joystick's motors.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return;
            motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
            motorUntil[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.PositiveInfinity;
        }
        public void SetVibration(float leftMotorLevel, float rightMotorLevel) { SetVibration(0, leftMotorLevel); SetVibration(1, rightMotorLevel); }
        public float GetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return 0f;
            return Time.unscaledTime < motorUntil[motorIndex] ? motorLevels[motorIndex] : 0f;
        }
    }

    public sealed class Mouse : ControllerWithAxes
    {
        public Mouse() : base(0, "Mouse", ControllerType.Mouse, 3, 7,
            new[] { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5", "Mouse Button 6", "Mouse Button 7" }) { }
    }

    public sealed class CustomController : ControllerWithAxes
    {
        public CustomController(int id, string name, int axisCount, int buttonCount) : base(id, name, ControllerType.Custom, axisCount, buttonCount, null) { }
    }

    /// <summary>The keyboard: its element identifier id of a key is the KeyboardKeyCode number.</summary>
    public sealed class Keyboard : Controller
    {
        static readonly KeyboardKeyCode[] keys = ((KeyboardKeyCode[])Enum.GetValues(typeof(KeyboardKeyCode))).Where(k => k != KeyboardKeyCode.None).ToArray();

        public Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }

        public override int buttonCount { get { return keys.Length; } }
        public override IEnumerable<int> ElementIdentifierIds { get { return keys.Select(k => (int)k); } }
        internal override ControllerElementType ElementTypeOf(int e) { return ControllerElementType.Button; }
        internal override int ElementIndexOf(int e) { return Array.IndexOf(keys, (KeyboardKeyCode)e); }
        internal override string ElementNameOf(int e) { return KeyName((KeyboardKeyCode)e); }

        public void SetKey(KeyboardKeyCode key, bool pressed) { SetButtonValueById((int)key, pressed); }
        public void SetKey(KeyCode key, bool pressed) { SetButtonValueById((int)key, pressed); }
        public bool GetKey(KeyCode key) { return GetButtonById((int)key); }
        public bool GetKeyDown(KeyCode key) { return GetButtonDownById((int)key); }


        internal bool ModifierHeld(ModifierKey modifier, int frame)
        {
            switch (modifier)
            {
                case ModifierKey.Control: return Held(KeyboardKeyCode.LeftControl, frame) || Held(KeyboardKeyCode.RightControl, frame);
                case ModifierKey.Alt: return Held(KeyboardKeyCode.LeftAlt, frame) || Held(KeyboardKeyCode.RightAlt, frame);
                case ModifierKey.Shift: return Held(KeyboardKeyCode.LeftShift, frame) || Held(KeyboardKeyCode.RightShift, frame);
                case ModifierKey.Command: return Held(KeyboardKeyCode.LeftCommand, frame) || Held(KeyboardKeyCode.RightCommand, frame);
                default: return true;
            }
        }
        bool Held(KeyboardKeyCode key, int frame) { return ElementValue((int)key, frame) != 0f; }

        internal static string KeyName(KeyboardKeyCode key)
        {
            var s = key.ToString();
            if (s.StartsWith("Alpha") && s.Length == 6) return s.Substring(5);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) sb.Append(' ');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    /// <summary>A set of bindings for one controller, in a map category ("Gameplay", "Menu", ...) and layout.</summary>
    public class ControllerMap
    {
        static int nextId;
        readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
        readonly ControllerType controllerTypeForTemplate;

        internal ControllerMap(Controller controller, ControllerType controllerType, string categoryName, string layoutName, bool enabled)
        {
            id = nextId++;
            this.controller = controller;
            controllerTypeForTemplate = controllerType;
            this.categoryName = categoryName;
            this.layoutName = layoutName ?? "Default";
            categoryId = ReInput.mapping.RegisterMapCategory(categoryName);
            this.enabled = enabled;
        }

        public int id { get; private set; }
        public int categoryId { get; private set; }
        public string categoryName { get; private set; }
        public string layoutName { get; private set; }
        public bool enabled { get; set; }
        public Controller controller { get; private set; }
        public ControllerType controllerType { get { return controller != null ? controller.type : controllerTypeForTemplate; } }
        public int controllerId { get { return controller != null ? controller.id : -1; } }

        public IList<ActionElementMap> AllMaps { get { return elementMaps.AsReadOnly(); } }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) { return elementMaps.Where(m => m.actionId == actionId); }
        public ActionElementMap GetFirstElementMapWithAction(int actionId) { return elementMaps.FirstOrDefault(m => m.actionId == actionId); }
        public ActionElementMap GetElementMap(int actionElementMapId) { return elementMaps.FirstOrDefault(m => m.id == actionElementMapId); }

        /// <summary>Binds an element of the controller (button or axis) to an action.</summary>
        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange = AxisRange.Full, bool invert = false)
        {
            ReInput.mapping.EnsureAction(actionId);
            var map = new ActionElementMap(this, actionId, axisContribution, elementIdentifierId, elementType, axisRange, invert);
            elementMaps.Add(map);
            return map;
        }

        /// <summary>Binds a keyboard key (with optional modifier keys) to an action.</summary>
        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, KeyboardKeyCode key, ModifierKey modifierKey1 = ModifierKey.None, ModifierKey modifierKey2 = ModifierKey.None, ModifierKey modifierKey3 = ModifierKey.None)
        {
            var map = CreateElementMap(actionId, axisContribution, (int)key, ControllerElementType.Button);
            map.keyboardKeyCode = key;
            map.modifierKey1 = modifierKey1;
            map.modifierKey2 = modifierKey2;
            map.modifierKey3 = modifierKey3;
            return map;
        }


        internal ControllerMap CopyFor(Controller target)
        {
            var copy = new ControllerMap(target, target.type, categoryName, layoutName, enabled);
            foreach (var m in elementMaps)
            {
                var c = copy.CreateElementMap(m.actionId, m.axisContribution, m.elementIdentifierId, m.elementType, m.axisRange, m.invert);
                c.keyboardKeyCode = m.keyboardKeyCode;
                c.modifierKey1 = m.modifierKey1; c.modifierKey2 = m.modifierKey2; c.modifierKey3 = m.modifierKey3;
                c.enabled = m.enabled;
            }
            return copy;
        }
    }

    /// <summary>One binding: an element of a controller that drives an action (with a pole, range and inversion).</summary>
    public class ActionElementMap
    {
        static int nextId;

        internal ActionElementMap(ControllerMap map, int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
        {
            id = nextId++;
            controllerMap = map;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.elementIdentifierId = elementIdentifierId;
            this.elementType = elementType;
            this.axisRange = elementType == ControllerElementType.Axis ? axisRange : AxisRange.Full;
            this.invert = invert;
            enabled = true;
        }

        public int id { get; private set; }
        public ControllerMap controllerMap { get; private set; }
        public int actionId { get; private set; }
        public int elementIdentifierId { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public AxisRange axisRange { get; private set; }
        public Pole axisContribution { get; private set; }
        public bool invert { get; set; }
        public bool enabled { get; set; }

        public KeyboardKeyCode keyboardKeyCode { get; internal set; }
        public KeyCode keyCode { get { return (KeyCode)(int)keyboardKeyCode; } }
        public ModifierKey modifierKey1 { get; internal set; }
        public ModifierKey modifierKey2 { get; internal set; }
        public ModifierKey modifierKey3 { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get { return Flag(modifierKey1) | Flag(modifierKey2) | Flag(modifierKey3); } }
        public bool hasModifiers { get { return modifierKeyFlags != ModifierKeyFlags.None; } }

        public AxisType axisType
        {
            get
            {
                if (elementType != ControllerElementType.Axis) return AxisType.None;
                return axisRange == AxisRange.Full ? AxisType.Normal : AxisType.Split;
            }
        }

        Controller Controller { get { return controllerMap.controller; } }

        public int elementIndex { get { return Controller != null ? Controller.ElementIndexOf(elementIdentifierId) : -1; } }

        /// <summary>The element's name; a split axis gets a +/- suffix for its half.</summary>
        public string elementIdentifierName
        {
            get
            {
                string baseName = Controller != null ? Controller.ElementNameOf(elementIdentifierId)
                    : (keyboardKeyCode != KeyboardKeyCode.None ? Keyboard.KeyName(keyboardKeyCode) : "Element " + elementIdentifierId);
                if (axisType == AxisType.Split) return baseName + (axisRange == AxisRange.Positive ? " +" : " -");
                return baseName;
            }
        }

        static ModifierKeyFlags Flag(ModifierKey k) { return k == ModifierKey.None ? ModifierKeyFlags.None : (ModifierKeyFlags)(1 << ((int)k - 1)); }

        /// <summary>The signed value this binding gives its action in a frame (0 when the element is idle or a modifier is up).</summary>
        internal float ValueAt(int frame)
        {
            var c = Controller;
            if (c == null || !enabled) return 0f;
            if (c is Keyboard kb && hasModifiers)
                foreach (var m in new[] { modifierKey1, modifierKey2, modifierKey3 })
                    if (m != ModifierKey.None && !kb.ModifierHeld(m, frame)) return 0f;
            float raw = c.ElementValue(elementIdentifierId, frame);
            float v;
            if (elementType == ControllerElementType.Button) v = Mathf.Clamp01(Mathf.Abs(raw));
            else
            {
                v = invert ? -raw : raw;
                if (axisRange == AxisRange.Positive) v = Mathf.Max(v, 0f);
                else if (axisRange == AxisRange.Negative) v = Mathf.Max(-v, 0f);
            }
            return axisContribution == Pole.Negative ? -v : v;
        }
    }
}

namespace Rewired.ControllerExtensions
{
    public sealed class DualShock4Extension
    {
        public UnityEngine.Color lightColor;
        /// <summary>
        /// This stub only stores the colour in lightColor, and no light bar changes. Rewired's
        /// DualShock 4 extension sets the light colour on the controller itself.
        /// </summary>
        public void SetLightColor(UnityEngine.Color color) { lightColor = color; }
    }
}
