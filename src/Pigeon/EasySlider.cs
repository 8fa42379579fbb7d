using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pigeon
{
    /// <summary>A 0-100 slider whose user changes reach onValueChanged as 0..1; setting Value does not notify.</summary>
    public class EasySlider : MonoBehaviour
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        Slider slider;
        Slider Slider => slider ? slider : slider = GetComponent<Slider>();

        public float Value
        {
            get => Slider.value;
            set => Slider.SetValueWithoutNotify(value);
        }

        void Awake() => Slider.onValueChanged.AddListener(value => onValueChanged.Invoke(value / 100f));
    }
}
