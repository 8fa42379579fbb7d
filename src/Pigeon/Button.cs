/*
 * Pointer events pass through only while ignoreEvents is false: a pointer down invokes
 * OnClickDown, and enter and exit set the hover flag. SetHover and SetClick each store their flag
 * and repaint through the virtual Show, which subclasses extend to add their own feedback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pigeon
{
    /// <summary>A UI button raising OnClickDown on pointer down; its graphic's colour shows hover and click.</summary>
    public class Button : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Graphic graphic;
        public Color normalColor = Color.white, hoverColor = Color.white, clickColor = Color.white;

        /// <summary>While set, pointer events do nothing (a rebind button waits for its key).</summary>
        public bool ignoreEvents;
        public UnityEvent OnClickDown = new UnityEvent();

        protected bool hover, click;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!ignoreEvents) { OnClickDown.Invoke(); }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!ignoreEvents) { SetHover(true); }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!ignoreEvents) { SetHover(false); }
        }

        /// <summary>
        /// Public and not gated by ignoreEvents, so code can still set the state while pointer
        /// events are ignored.
        /// </summary>
        public void SetHover(bool hover)
        {
            this.hover = hover;
            Show();
        }

        public void SetClick(bool click)
        {
            this.click = click;
            Show();
        }

        protected virtual void Show()
        {
            if (graphic)
            {
                // Click outranks hover, so a clicked button keeps clickColor after the pointer
                // leaves.
                graphic.color = click ? clickColor : hover ? hoverColor : normalColor;
            }
        }
    }
}
