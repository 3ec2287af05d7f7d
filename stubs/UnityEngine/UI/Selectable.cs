// Stand-in for UnityEngine.UI's controls (Selectable, Button, InputField, Slider, Scrollbar, ScrollRect):
// their values and events as Unity keeps them, selection through the EventSystem; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        bool _interactable = true;
        // losing interactable drops the selection, as in Unity
        public bool interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                if (!value && EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            }
        }
        public void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        internal virtual void OnDeselect() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // a left click on an active, interactable button raises onClick, as in Unity
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the button's own interactable flag is checked here. Unity also blocks the click
            // when a parent CanvasGroup is not interactable.
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    // Typing is setting text. A focused single-line field ends its edit on Return (raising onEndEdit), as Unity's does;
    // ActivateInputField focuses it at the end of the frame, as Unity's does.
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public EndEditEvent onEndEdit = new EndEditEvent();
        string _text = string.Empty;
        bool _focused, _activateAtEndOfFrame;

        public string text
        {
            get => _text;
            set
            {
                value ??= string.Empty;
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(_text);
            }
        }
        public bool isFocused => _focused;

        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable) _activateAtEndOfFrame = true;
        }
        public void DeactivateInputField()
        {
            _activateAtEndOfFrame = false;
            if (!_focused) return;
            _focused = false;
            onEndEdit.Invoke(_text);
        }
        internal override void OnDeselect() => DeactivateInputField();

        void Update()
        {
            if (_focused && Input.GetKeyDown(KeyCode.Return)) DeactivateInputField();
        }
        void LateUpdate()
        {
            if (!_activateAtEndOfFrame) return;
            _activateAtEndOfFrame = false;
            if (EventSystem.current && EventSystem.current.currentSelectedGameObject != gameObject) EventSystem.current.SetSelectedGameObject(gameObject);
            _focused = true;
        }
        void OnDisable() => DeactivateInputField();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float _value, _minValue, _maxValue = 1f;

        public RectTransform handleRect { get; set; }
        public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }
        public float value { get => _value; set => Set(value); }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == clamped) return;
            _value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }

    public class Scrollbar : Selectable
    {
        float _value;
        /// <summary>
        /// Setting value in this stub only clamps it and raises nothing. Unity's Scrollbar raises
        /// onValueChanged whenever the clamped value changes.
        /// </summary>
        public float value { get => _value; set => _value = Mathf.Clamp(value, 0f, 1f); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public Scrollbar verticalScrollbar { get; set; }
    }
}
