using UnityEngine;

namespace Pigeon
{
    /// <summary>A strip of sub-menus, menuLength apart, that slides to show menu menuIndex; -1 while closed.</summary>
    public class MovingMenu : MonoBehaviour
    {
        public int menuIndex = -1;
        public float menuLength;
        public float menuMoveSpeed = 15f;

        public void SetMenuIndex(int index) => menuIndex = index;

        void Update()
        {
            RectTransform rectTransform = (RectTransform)transform;
            rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(rectTransform.anchoredPosition.x, menuIndex * menuLength, menuMoveSpeed * Time.unscaledDeltaTime), rectTransform.anchoredPosition.y);
        }
    }
}
