/*
 * Enumerates six kinds of input device, keyboard and gamepads, as ints.
 */
namespace SuperBernieWorld
{
    public enum ControllerType : int
    {
        Keyboard,
        XboxGamepad,
        PlayStationGamepad,
        NintendoProGamepad,
        SnesUsbGamepad,
		XInputGamepad,
    }
}
