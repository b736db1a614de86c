// Stand-in for Unity's KeyCode: the key and button names the code uses, in Unity's numbering (joystick buttons from 330, 20 per joystick).
namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Escape = 27,
        Space = 32,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        A = 97, B = 98, D = 100, H = 104,
        S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332,
        JoystickButton7 = 337, JoystickButton9 = 339,
        Joystick1Button0 = 350
    }
}
