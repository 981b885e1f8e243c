// Stand-in for TextMesh Pro's text components.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";

        public void SetText(string sourceText)
        {
            // Only stores the string; TextMesh Pro's SetText also marks the text for a rebuild.
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
