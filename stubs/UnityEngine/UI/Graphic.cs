// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image): the state the game sets and reads; nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string _text = string.Empty;
        public string text { get => _text; set => _text = value ?? string.Empty; }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp(value, 0f, 1f); }
    }
}
