using UnityEngine;
using UnityEngine.InputSystem;

namespace Pigeon
{
    /// <summary>A cursor moved by its player's look input or the mouse, kept inside its area of 3840 x 2160.</summary>
    public class UICursor : MonoBehaviour
    {
        /// <summary>The player above the cursor, if any.</summary>
        PlayerInteract player;
        Rect area;

        void Awake() => player = GetComponentInParent<PlayerInteract>();

        /// <summary>Keeps the cursor over the whole screen or its player's share; it stays on its own canvas, so hiding that hides it.</summary>
        public void Setup(Canvas canvas, bool useFullScreen)
        {
            area = useFullScreen || !player
                ? new Rect(0f, 0f, 3840f, 2160f)
                : new Rect(player.ScreenLeft, player.ScreenBottom, player.ScreenRight - player.ScreenLeft, player.ScreenTop - player.ScreenBottom);
        }

        void Update()
        {
            // Mouse movement is in screen pixels, turned here into reference units.
            Vector2 delta = player ? player.input.MouseDelta * player.cursorSensitivity : Mouse.current.delta.ReadValue() * (3840f / Screen.width);
            RectTransform rectTransform = (RectTransform)transform;
            Vector2 position = rectTransform.anchoredPosition + delta;
            rectTransform.anchoredPosition = new Vector2(Mathf.Clamp(position.x, area.xMin, area.xMax), Mathf.Clamp(position.y, area.yMin, area.yMax));
        }
    }
}
