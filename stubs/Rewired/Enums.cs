// Stand-in for Rewired (Rewired): the enums the game and the integration tasks read (controller/element kinds, axis ranges, poles, keys, modifiers, mouse modes).
using System;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }
    public enum ControllerElementType { Axis = 0, Button = 1 }
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
    public enum AxisType { None = 0, Normal = 1, Split = 2 }
    public enum Pole { Positive = 0, Negative = 1 }
    public enum InputActionType { Axis = 0, Button = 1 }
    public enum ModifierKey { None = 0, Control = 1, Alt = 2, Shift = 3, Command = 4 }
    [Flags] public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4, Command = 8 }

    /// <summary>Keyboard keys; the numbers are Unity's KeyCode numbers for the same key.</summary>
    public enum KeyboardKeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310
    }

    public enum MouseXYAxisMode { Analog = 0, DigitalAxis = 1 }
    public enum MouseOtherAxisMode { Analog = 0, DigitalAxis = 1 }
    public enum MouseXYAxisDeltaCalc { Pixel = 0, Screen = 1 }
}
