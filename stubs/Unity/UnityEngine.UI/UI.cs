// Stand-in for UnityEngine.UI: the components keep their state and fire their events as
// Unity's do; nothing is drawn, and the only layout is VerticalLayoutGroup's stacking of its children.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
        public Font font;
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        float fill = 1f;
        public Sprite sprite;
        public Type type { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public bool fillClockwise { get; set; } = true;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        /// <summary>Interactable, and not inside a CanvasGroup that blocks interaction.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            // Unity stops this walk at a CanvasGroup with ignoreParentGroups set; here every group
            // up to the root can block interaction.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (!g.interactable) return false;
            return true;
        }

        /// <summary>
        /// On pointer down, Unity's Selectable selects its object and shows the pressed state when
        /// it is interactable; this stub does nothing.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject, null);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        ToggleGroup toggleGroup;
        bool on;

        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup = value; if (on && value != null) value.TurnOthersOff(this); }
        }

        public bool isOn
        {
            get => on;
            set
            {
                // Unity keeps a grouped toggle on when it is switched off while no other toggle is
                // on and allowSwitchOff is false; this setter turns it off anyway.
                if (on == value) return;
                on = value;
                if (on && toggleGroup != null) toggleGroup.TurnOthersOff(this);
                onValueChanged.Invoke(on);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            if (on && toggleGroup != null && !toggleGroup.allowSwitchOff) return;
            isOn = !on;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal void TurnOthersOff(Toggle keep)
        {
            foreach (var t in FindObjectsOfType<Toggle>())
                if (t != keep && t.group == this) t.isOn = false;
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string value = "";

        public string text
        {
            get => value;
            set
            {
                value = value ?? "";
                if (this.value == value) return;
                this.value = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused { get; private set; }

        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isFocused = true; }
        /// <summary>
        /// Unity's ActivateInputField also needs an interactable field and focuses it only on the
        /// next update; here isFocused turns true at once.
        /// </summary>
        public void ActivateInputField() => isFocused = true;
        /// <summary>
        /// Unity's DeactivateInputField ends the edit and fires onEndEdit; here only Type fires it.
        /// </summary>
        public void DeactivateInputField() => isFocused = false;

        /// <summary>What typing on the device does: focus, the new text, then the end of the edit.</summary>
        public void Type(string newText)
        {
            isFocused = true;
            text = newText;
            isFocused = false;
            onEndEdit.Invoke(value);
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        int selected;

        public int value
        {
            get => selected;
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == selected) return;
                selected = v;
                RefreshShownValue();
                onValueChanged.Invoke(selected);
            }
        }

        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); selected = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > selected ? options[selected].text : "";
        }

        GameObject list;
        /// <summary>A tap opens the list of options, an "Item N: text" toggle each; tapping one chooses it and closes the list, as Unity's Dropdown does.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsInteractable() || list != null) return;
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + options[i].text, typeof(Toggle)).GetComponent<Toggle>();
                item.transform.SetParent(list.transform, false);
                item.isOn = i == selected;
                item.onValueChanged.AddListener(on => { value = index; Destroy(list); });
            }
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1f, current;
        public bool wholeNumbers;

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (wholeNumbers) v = Mathf.Round(v);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        /// <summary>A finger dragging the handle moves the value along the slider's width, as Unity's Slider does.</summary>
        public void OnDrag(PointerEventData eventData)
        {
            float width = ((RectTransform)transform).rect.width;
            // Unity's Slider sets its value from the pointer's position within its handle or fill
            // area; this stub adds delta.x scaled over the slider's own width.
            if (IsInteractable() && width > 0) value += eventData.delta.x / width * (max - min);
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool inertia = true;
        float vertical = 1f;
        /// <summary>
        /// Unity derives this from the content's place in the viewport and moves the content when
        /// it is set; here it is only a stored number.
        /// </summary>
        public float verticalNormalizedPosition { get => vertical; set => vertical = Mathf.Clamp01(value); }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content != null) content.anchoredPosition += new Vector2(0, eventData.delta.y);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    /// <summary>Stacks its active children top-down by their heights, as the layout pass does each frame.</summary>
    public class VerticalLayoutGroup : UIBehaviour
    {
        public float spacing;

        void LateUpdate()
        {
            float top = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform r)) continue;
                r.anchoredPosition = new Vector2(r.anchoredPosition.x, top - r.sizeDelta.y * (1 - r.pivot.y));
                top -= r.sizeDelta.y + spacing;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        /// <summary>
        /// Unity resizes the rect to its minimum or preferred height when verticalFit asks for it;
        /// this stub has no verticalFit and does nothing.
        /// </summary>
        public void SetLayoutVertical() { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>No layout engine here: sizes stay as the code sets them.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
