// Part of the Unity engine stand-in: the UI components, as plain data with their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;
        Material materialField;
        Color colorField = Color.white;

        static Material SharedDefaultMaterial
        {
            get { return defaultGraphicMaterial ?? (defaultGraphicMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual Color color { get { return colorField; } set { colorField = value; } }
        public virtual Material defaultMaterial { get { return SharedDefaultMaterial; } }
        public virtual Material material { get { return materialField ?? defaultMaterial; } set { materialField = value; } }
        /// <summary>
        /// A graphic with no texture of its own gives null in this stub, unlike Unity, where the
        /// base Graphic gives the engine's white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public virtual void SetNativeSize() { }

        // Fills the vertex list the graphic draws; nothing is drawn here, so nothing is added.
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {

        public Sprite sprite { get; set; }

        /// <summary>
        /// With no sprite this stub gives null, unlike Unity's Image, which then falls back to its
        /// material's texture or to the white texture.
        /// </summary>
        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }

        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override Texture mainTexture { get { return texture; } }

        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string textField = "";

        public virtual string text { get { return textField; } set { textField = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool supportRichText { get; set; } = true;

        public override Texture mainTexture
        {
            get { return font != null && font.material != null ? font.material.mainTexture : null; }
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color disabledColor { get; set; }

    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; }
        public SpriteState spriteState { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public Image image { get; set; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        /// <summary>
        /// Nothing in this stub ever invokes onClick, unlike Unity's Button, which invokes it when
        /// the button is clicked or submitted while active and interactable.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool isOnField;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (isOnField == value) return;
                isOnField = value;
                onValueChanged.Invoke(value);
            }
        }

    }


    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float valueField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return valueField; }
            set
            {
                if (valueField == value) return;
                // The value is stored and sent without a clamp here, unlike Unity's Slider, which
                // first keeps it between minValue and maxValue (0 and 1 by default).
                valueField = value;
                onValueChanged.Invoke(value);
            }
        }

    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string textField = "";

        /// <summary>
        /// Nothing in this stub invokes onEndEdit, unlike Unity's InputField, which invokes it when
        /// editing ends.
        /// </summary>
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public string text { get { return textField; } set { textField = value ?? ""; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        float horizontalPosition, verticalPosition = 1f;

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalPosition, verticalPosition); }
            set { horizontalPosition = value.x; verticalPosition = value.y; onValueChanged.Invoke(value); }
        }

        public float horizontalNormalizedPosition
        {
            get { return horizontalPosition; }
            set { normalizedPosition = new Vector2(value, verticalPosition); }
        }

        public float verticalNormalizedPosition
        {
            get { return verticalPosition; }
            set { normalizedPosition = new Vector2(horizontalPosition, value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        // Lines the active children up from the top left corner in their own sizes, after the
        // frame's updates (where the engine rebuilds the layout).
        internal void Arrange(int axis)
        {
            float offset = axis == 0 ? padding.left : padding.top;
            foreach (Transform t in transform)
            {
                var child = t as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy) continue;
                Vector2 size = child.rect.size;
                child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = size;
                float x = axis == 0 ? offset : padding.left, y = axis == 1 ? offset : padding.top;
                child.anchoredPosition = new Vector2(x + child.pivot.x * size.x, -y - (1f - child.pivot.y) * size.y);
                offset += (axis == 0 ? size.x : size.y) + spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { void LateUpdate() { Arrange(1); } }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { void LateUpdate() { Arrange(0); } }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}
