// Stand-in for TextMeshPro's UI text: nothing is drawn; it keeps its text, rich-text tags and all.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
