// Stand-in for TextMesh Pro's TMP_InputField: holds the typed text and the keyboard kind asked for.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public string text = "";
        public TouchScreenKeyboardType keyboardType;
    }
}
