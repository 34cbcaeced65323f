// Stand-in for TextMesh Pro's text components (TextMeshPro in the world, TextMeshProUGUI on a
// canvas). Nothing is drawn; they keep the text and colour the scripts set.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }
    }
}
