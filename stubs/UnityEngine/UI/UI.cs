// Stand-in for Unity's UnityEngine.UI: the widgets as plain holders of what they would show.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : MaskableGraphic
    {
        /// <summary>
        /// Setting sprite or overrideSprite does nothing, and neither can be read; Unity's Image
        /// keeps the assigned sprite and returns it from the getter.
        /// </summary>
        public Sprite sprite
        {
            set { }
        }

        public Sprite overrideSprite
        {
            set { }
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white };

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public virtual void Select()
        {
            // There is no check for a missing EventSystem.current or a selection already under
            // way, both of which Unity's Select makes before it selects.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        // Takes the focus for typing; there is no on-screen keyboard to open.
        public void ActivateInputField()
        {
            Select();
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1;

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }

        // Nothing scrolls by itself here, so there is no glide to stop.
        public void StopMovement()
        {
        }
    }
}
