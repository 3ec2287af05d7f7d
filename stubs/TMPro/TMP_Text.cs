// Stand-in for TextMeshPro: its text components (UI and world) and the colour gradient asset; state only, nothing drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public float fontSize { get; set; } = 36f;
        public TMP_ColorGradient colorGradientPreset { get; set; }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_ColorGradient : ScriptableObject { }
}
