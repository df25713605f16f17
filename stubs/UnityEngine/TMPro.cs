// Stand-in of TextMesh Pro: text components that keep their text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Midline, Baseline }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }
    public class TMP_FontAsset : Object { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize = 36;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment;
        public TMP_FontAsset font;
        public void SetText(string value) { text = value; }
    }

    /// <summary>
    /// Builds no mesh: only the text and settings are kept, unlike TextMesh Pro, which lays out and
    /// renders the glyphs.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text { }
}
