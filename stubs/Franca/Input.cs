// Part of the headless stand-in for the Franca engine: keyboard and gamepad input. The held inputs of
// each frame come from the stand-in's run loop (standard input); ProcessInput dispatches the bindings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Franca
{
    public enum Key
    {
        Up,
        Down,
        Left,
        Right,
        I,
        J,
        K,
        L,
        X,
        Z,
        Space,
        Enter,
        Backspace,
        Escape,
        F1,
        F2,
        F3
    }

    public enum KeyState
    {
        Released,
        Pressed
    }

    public enum InputDevice
    {
        Keyboard,
        Gamepad
    }

    public enum InputType
    {
        /// <summary>Fires on the first frame the input is down.</summary>
        Pressed,
        /// <summary>Fires on every frame the input is down, the first included.</summary>
        Repeated
    }

    public enum GamepadButtons
    {
        A,
        B,
        X,
        Y,
        DpadUp,
        DpadDown,
        DpadLeft,
        DpadRight,
        Select,
        Start
    }

    public enum GamepadAxis
    {
        LeftThumbX,
        LeftThumbY,
        RightThumbX,
        RightThumbY,
        LeftTrigger,
        RightTrigger
    }

    public enum DeadzoneProcessingStyle
    {
        Axial
    }

    /// <summary>A keyboard key's state this frame and the previous one.</summary>
    public class KeyboardKey
    {
        public KeyState LastState { get; internal set; }
        public KeyState State { get; internal set; }
    }

    public struct KeyBind
    {
        public Key PhysicalKey { get; internal set; }
        public KeyboardKey Key { get; internal set; }
    }

    public struct GamepadBind
    {
        public GamepadButtons Button { get; internal set; }
    }

    public class GamepadButton
    {
        public bool IsPressed { get; internal set; }
        public bool WasPressed { get; internal set; }
    }

    /// <summary>One axis, a stick's or a trigger's: on a stick negative X is left, positive Y is down.</summary>
    public struct GamepadAxisValue
    {
        public GamepadAxis Type { get; internal set; }
        public double Value { get; internal set; }
    }

    public class Gamepad
    {
        internal readonly Dictionary<GamepadButtons, GamepadButton> buttons =
            Enum.GetValues<GamepadButtons>().ToDictionary(b => b, b => new GamepadButton());

        public bool DisplayMappingWarning { get; set; }
        public string Vendor { get; internal set; } = "";
        public string Guid { get; internal set; } = "";

        /// <summary>Only the axes held away from the centre.</summary>
        public IEnumerable<GamepadAxisValue> Axes { get; internal set; } = new List<GamepadAxisValue>();

        public GamepadButton this[GamepadButtons button]
        {
            get { return buttons[button]; }
        }
    }

    public class InputEvent
    {
        public object Info { get; internal set; }
        public InputDevice Device { get; internal set; }
        /// <summary>Null for keyboard events.</summary>
        public Gamepad Gamepad { get; internal set; }
        public KeyBind? KeyBind { get; internal set; }
        public GamepadBind? GamepadBind { get; internal set; }
    }

    public class InputManager
    {
        class Binding
        {
            public Key? Key;
            public GamepadButtons Button;
            public InputType Type;
            public Action<InputEvent> Handler;
            public object Info;
        }

        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Key, KeyboardKey> keys = Enum.GetValues<Key>().ToDictionary(k => k, k => new KeyboardKey());
        readonly Gamepad[] gamepads = { new Gamepad(), new Gamepad(), new Gamepad(), new Gamepad() };

        internal InputManager()
        {
        }

        /// <summary>Never null for 0..3, attached or not.</summary>
        public Gamepad Gamepad(int index)
        {
            return gamepads[index];
        }

        public void SetDeadzoneProcessing(DeadzoneProcessingStyle style)
        {
        }

        public void Bind(Key key, InputType type, Action<InputEvent> handler, object info = null)
        {
            bindings.Add(new Binding { Key = key, Type = type, Handler = handler, Info = info });
        }

        /// <summary>Applies to every gamepad.</summary>
        public void Bind(GamepadButtons button, InputType type, Action<InputEvent> handler, object info = null)
        {
            bindings.Add(new Binding { Button = button, Type = type, Handler = handler, Info = info });
        }

        /// <summary>Calls the handlers whose input fires this frame, in the order they were bound.</summary>
        public void ProcessInput(TimeSpan realTime)
        {
            foreach (Binding b in bindings.ToList())
            {
                if (b.Key.HasValue)
                {
                    KeyboardKey k = keys[b.Key.Value];
                    if (k.State == KeyState.Pressed && (b.Type == InputType.Repeated || k.LastState != KeyState.Pressed))
                    {
                        b.Handler(new InputEvent { Info = b.Info, Device = InputDevice.Keyboard, KeyBind = new KeyBind { PhysicalKey = b.Key.Value, Key = k } });
                    }
                    continue;
                }
                foreach (Gamepad pad in gamepads)
                {
                    GamepadButton button = pad[b.Button];
                    if (button.IsPressed && (b.Type == InputType.Repeated || !button.WasPressed))
                    {
                        b.Handler(new InputEvent { Info = b.Info, Device = InputDevice.Gamepad, Gamepad = pad, GamepadBind = new GamepadBind { Button = b.Button } });
                    }
                }
            }
        }

        /// <summary>Sets this frame's held inputs; everything not named is up. Only gamepad 0 is fed.</summary>
        internal void SetFrame(ICollection<Key> heldKeys, ICollection<GamepadButtons> heldButtons, List<GamepadAxisValue> axes)
        {
            foreach (var pair in keys)
            {
                pair.Value.LastState = pair.Value.State;
                pair.Value.State = heldKeys.Contains(pair.Key) ? KeyState.Pressed : KeyState.Released;
            }
            foreach (Gamepad pad in gamepads)
            {
                foreach (var pair in pad.buttons)
                {
                    pair.Value.WasPressed = pair.Value.IsPressed;
                    pair.Value.IsPressed = pad == gamepads[0] && heldButtons.Contains(pair.Key);
                }
            }
            gamepads[0].Axes = axes;
        }
    }
}
