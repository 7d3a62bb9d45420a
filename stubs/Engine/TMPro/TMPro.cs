// Stand-in for TextMesh Pro's text and input field components: they hold their text.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36;
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        string _text = "";
        public string text { get => _text; set { _text = value ?? ""; onValueChanged.Invoke(_text); } }
        public int characterLimit;
        public TMP_Text textComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public UnityEvent<string> onSubmit = new UnityEvent<string>();
        /// <summary>
        /// Does nothing here; TextMesh Pro's ActivateInputField puts the field into editing.
        /// </summary>
        public void ActivateInputField() { }
        public void Select() { }
    }
}
