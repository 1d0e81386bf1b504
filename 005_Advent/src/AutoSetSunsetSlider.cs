/*
 * Sets the slider once at start to the fraction of the day elapsed, without firing its change
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public class AutoSetSunsetSlider : MonoBehaviour
{
    public Slider mSlider;

    // Start is called before the first frame update
    void Start()
    {
        timeUpdate();
    }

    private void timeUpdate()
    {
        System.DateTime currentTime = DateModel.instance.getCurrentTime();

        // For example, 18:30 gives (18 + 30/60) / 24 = 18.5 / 24 ≈ 0.771.
        float timeVal = (currentTime.Hour + (currentTime.Minute / (float)60)) / (float)24;

        SetSliderValue(timeVal);
    }

    private void SetSliderValue(float timeVal)
    {
        mSlider.SetValueWithoutNotify(timeVal);
    }
}
