// Stand-in for TextMesh Pro's TMP_InputField: holds the typed text and the keyboard kind asked for; it
// takes its text and onValueChanged from the UnityEngine.UI.InputField stand-in.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputField
    {
        public TouchScreenKeyboardType keyboardType;
    }
}
