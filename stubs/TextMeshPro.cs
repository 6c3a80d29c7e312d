// Stand-in for TextMeshPro (TMPro): a text component with its colour and font size.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public Color color;
        public float fontSize;
        public void SetText(string sourceText) => text = sourceText;
    }
}
