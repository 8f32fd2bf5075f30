// Stand-in for the TextMesh Pro plug-in (TMPro): a UI text that holds its string.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }
}
