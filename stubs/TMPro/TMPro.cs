// Stand-in for TextMesh Pro: the text, dropdown and input field values, nothing drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public RectTransform rectTransform => (RectTransform)transform;
    }
    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
    public class TMP_InputField : Behaviour
    {
        public string text = "";
    }
}
