// Stand-in for Unity's UnityEngine.UI.InputField: holds the typed text; a change of it invokes onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                if ((value ?? "") == m_Text) return;
                m_Text = value ?? "";
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}
