/*
 * Reports whether an input was pressed on both the previous and current poll, so the first frame
 * of a press is false; gamepad binds are checked before key binds.
 */
using Franca;

namespace SuperBernieWorld {
	public static class InputEventExtensions {
		public static bool IsHeld(this InputEvent e) {
			if (e.GamepadBind != null) {
				var bind = e.GamepadBind.Value;
				GamepadButton button = e.Gamepad[bind.Button];
				return button.IsPressed && button.WasPressed;
			} else if (e.KeyBind != null) {
				var bind = e.KeyBind.Value;
				return bind.Key.LastState == KeyState.Pressed && bind.Key.State == KeyState.Pressed;
			} else {
				return false;
			}
		}
	}
}
