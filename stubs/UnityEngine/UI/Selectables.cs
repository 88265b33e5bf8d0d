// Stand-in for Unity UI's selectables (Button, Toggle, Slider, Scrollbar, ScrollRect...): real values and events, nothing drawn; written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        bool interactableValue = true;
        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// transition and colors are only stored: no pointer or selection state ever tints or swaps
        /// targetGraphic here, unlike Unity, which applies them on each state change.
        /// </summary>
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public bool isPointerInside { get; private set; }
        public bool isPointerDown { get; private set; }

        // Unity's editor fills this in when the component is added; scenes here are built in code.
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        // Interactable only if every CanvasGroup above allows it (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!interactableValue) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Any pointer button counts here; Unity's Selectable ignores presses and releases of
        /// buttons other than the left one and starts a state transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; if (IsInteractable()) Select(); }
        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// A null eventData is taken as a left click here; Unity reads eventData.button straight
        /// away, so null throws there.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;

        public bool isOn { get { return on; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            // The alpha is set at once whatever toggleTransition is; Unity cross-fades it over 0.1
            // seconds when the transition is Fade.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(on ? 1f : 0f);
            if (notify) onValueChanged.Invoke(on);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if ((eventData == null || eventData.button == PointerEventData.InputButton.Left) && IsActive() && IsInteractable()) isOn = !isOn;
        }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }

        public float minValue { get { return min; } set { if (min != value) { min = value; Set(current, true); } } }
        public float maxValue { get { return max; } set { if (max != value) { max = value; Set(current, true); } } }
        public bool wholeNumbers { get { return whole; } set { if (whole != value) { whole = value; Set(current, true); } } }
        public virtual float value { get { return whole ? Mathf.Round(current) : current; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, value); }
            set { this.value = Mathf.Lerp(min, max, value); }
        }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        protected virtual void Set(float input, bool sendCallback)
        {
            // The bounds are put in order first, so a range with min above max still clamps
            // between them; Unity clamps to minValue and then maxValue as given.
            float v = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            if (whole) v = Mathf.Round(v);
            if (current == v) return;
            // fillRect and handleRect are never moved; Unity's Slider places them from the
            // normalized value after each change.
            current = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float current, sizeValue = 0.2f;
        int steps;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }

        public float value
        {
            get { return steps > 1 ? Mathf.Round(current * (steps - 1)) / (steps - 1) : current; }
            set { Set(value, true); }
        }
        public float size { get { return sizeValue; } set { sizeValue = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return steps; } set { steps = value; Set(current, true); } }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float old = value;
            current = Mathf.Clamp01(input);
            if (old != value && sendCallback) onValueChanged.Invoke(value);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 normalized = new Vector2(0f, 1f);
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public Vector2 velocity { get; set; }

        // The content is not moved (nothing is laid out); the positions and linked scrollbars keep the values.
        public Vector2 normalizedPosition
        {
            get { return normalized; }
            set
            {
                if (normalized == value) return;
                normalized = value;
                if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(value.x);
                if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(value.y);
                // The event fires inside the setter here; Unity moves the content and raises
                // onValueChanged from LateUpdate.
                onValueChanged.Invoke(value);
            }
        }
        public float horizontalNormalizedPosition { get { return normalized.x; } set { normalizedPosition = new Vector2(value, normalized.y); } }
        public float verticalNormalizedPosition { get { return normalized.y; } set { normalizedPosition = new Vector2(normalized.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
