// Stand-in for Unity's UnityEngine.UI.InputField: holds the typed text.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text = "";
    }
}
