// Stand-in for UnityEngine.CanvasGroup (namespace UnityEngine, as in Unity): its alpha, nothing drawn.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
