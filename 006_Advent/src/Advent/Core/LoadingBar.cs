/*
 * Shows load progress as a slider plus a percentage label, both refreshed whenever CurrentValue is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Advent.Core {
public class LoadingBar : MonoBehaviour
    {
        public Slider slider;
        public TextMeshProUGUI displayText;
        private float currentValue;
        public float CurrentValue
        {
            get { return currentValue; }
            set {
                currentValue = value;
                slider.value = currentValue;
                // The label uses slider.value, which the slider keeps within its range. For
                // example, 0.25 on a 0 to 1 slider shows "25.00%".
                displayText.text = (slider.value * 100).ToString("0.00") + "%";
            }
        }

        void Start()
        {
            CurrentValue = 0f;
        }
    }
}
