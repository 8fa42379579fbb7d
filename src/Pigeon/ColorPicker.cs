using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pigeon
{
    /// <summary>Picks a colour with three child sliders, red, green and blue, each 0..1.</summary>
    public class ColorPicker : MonoBehaviour
    {
        public UnityEvent onColorChanged = new UnityEvent();

        Slider[] sliders;

        void Awake()
        {
            sliders = GetComponentsInChildren<Slider>(true);
            foreach (Slider slider in sliders)
            {
                slider.onValueChanged.AddListener(value => onColorChanged.Invoke());
            }
        }

        public Color GetColor() => new Color(sliders[0].value, sliders[1].value, sliders[2].value);
    }
}
