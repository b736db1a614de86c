// Stand-in for Unity's TouchScreenKeyboardType: which on-screen keyboard an input field asks for (held only; there is no touch screen).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, NumberPad }
}
