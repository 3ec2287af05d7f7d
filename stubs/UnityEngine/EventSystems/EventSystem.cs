// Stand-in for UnityEngine.EventSystems: the EventSystem (current, selection), pointer event data and the
// pointer handler interfaces the game's UI implements. There is no pointer: the host calls the handlers.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        GameObject _selected;

        // the first enabled EventSystem, as in Unity
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => !s);
                return _systems.Count > 0 ? _systems[0] : null;
            }
        }
        public GameObject currentSelectedGameObject => _selected ? _selected : null;

        /// <summary>
        /// This stub only calls OnDeselect on the previous object's Selectables; Unity sends the
        /// deselect event to every deselect handler on the previous object and a select event to
        /// the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (_selected == selected) return;
            GameObject previous = _selected;
            _selected = selected;
            if (previous)
                foreach (Selectable s in previous.GetComponents<Selectable>()) s.OnDeselect();
        }

        void OnEnable() => _systems.Add(this);
        void OnDisable() => _systems.Remove(this);
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        /// <summary>
        /// The event system argument is ignored here, while Unity's event data keeps it.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
