/*
 * Edits easy, medium and hard frequencies for either a level set or a single object notation,
 * whichever SetValueToUpdate chose last. ShowWindow loads that target's values into the sliders
 * without firing events. After that, any slider move writes all three values back to the target,
 * refreshes the percent labels and calls LevelSetModified when a data manager is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProbabilityWindow : MonoBehaviour
{
    public RectTransform window;

    public HelicopterEditorDataManager dataManager;

    public Slider easySlider;
    public Slider medSlider;
    public Slider hardSlider;

    public TMP_Text easyText;
    public TMP_Text medText;
    public TMP_Text hardText;

    public Button closeButton;

    /// <summary>
    /// At most one of these two is non-null. Each SetValueToUpdate overload sets one and clears the
    /// other.
    /// </summary>
    private LevelDataManager.LevelSet levelSet;
    private LevelDataManager.LevelObjectNotation levelObjectNotation;

    private void Start()
    {
        easySlider.onValueChanged.RemoveAllListeners();
        medSlider.onValueChanged.RemoveAllListeners();
        hardSlider.onValueChanged.RemoveAllListeners();

        easySlider.onValueChanged.AddListener(SliderMove);
        medSlider.onValueChanged.AddListener(SliderMove);
        hardSlider.onValueChanged.AddListener(SliderMove);

        // The close button is optional.
        if (closeButton)
        {
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(HideWindow);
        }
    }

    public void SetValueToUpdate(LevelDataManager.LevelSet set)
    {
        levelObjectNotation = null;
        levelSet = set;
    }

    public void SetValueToUpdate(LevelDataManager.LevelObjectNotation lon)
    {
        levelObjectNotation = lon;
        levelSet = null;
    }

    /// <summary>
    /// All three sliders are read instead of using the value passed in, so any move writes the full
    /// triple. With no target nothing is written and the labels stay as they are.
    /// </summary>
    public void SliderMove(float value)
    {
        if(levelObjectNotation != null)
        {
            UpdateLevelObject();
        }
        else if(levelSet != null)
        {
            UpdateLevelSet();
        }
        else
        {
            return;
        }

        UpdateTextDisplay();
        if (dataManager)
        {
            dataManager.LevelSetModified();
        }
    }

    public void UpdateLevelSet()
    {
        // The slider values are copied as they are, in the sliders' own range.
        levelSet.frequencyEasy = easySlider.value;
        levelSet.frequencyMedium = medSlider.value;
        levelSet.frequencyHard = hardSlider.value;
    }

    public void UpdateLevelObject()
    {
        levelObjectNotation.frequencyEasy = easySlider.value;
        levelObjectNotation.frequencyMedium = medSlider.value;
        levelObjectNotation.frequencyHard = hardSlider.value;
    }

    public void UpdateTextDisplay()
    {
        // Slider values 0..1 are shown as percents rounded by F0: 0.257 shows "26%".
        easyText.text = string.Format("{0:F0}%", Mathf.Lerp(0, 100, easySlider.value));
        medText.text = string.Format("{0:F0}%", Mathf.Lerp(0, 100, medSlider.value));
        hardText.text = string.Format("{0:F0}%", Mathf.Lerp(0, 100, hardSlider.value));
    }

    public void UpdateSliders()
    {
        // Sliders default to full (1, shown as 100%) when no target is set.
        float eVal = 1;
        float mVal = 1;
        float hVal = 1;

        if (levelObjectNotation != null)
        {
            eVal = levelObjectNotation.frequencyEasy;
            mVal = levelObjectNotation.frequencyMedium;
            hVal = levelObjectNotation.frequencyHard;
        }
        else if (levelSet != null)
        {
            eVal = levelSet.frequencyEasy;
            mVal = levelSet.frequencyMedium;
            hVal = levelSet.frequencyHard;
        }

        // Writing without notify keeps the SliderMove handler from firing, so opening the window
        // does not write values back or call LevelSetModified.
        easySlider.SetValueWithoutNotify(eVal);
        medSlider.SetValueWithoutNotify(mVal);
        hardSlider.SetValueWithoutNotify(hVal);
        UpdateTextDisplay();
    }

    public void ShowWindow()
    {
        // The sliders are refreshed before the window appears, so it never shows stale values from
        // an earlier target.
        UpdateSliders();
        window.gameObject.SetActive(true);
    }

    public void HideWindow()
    {
        window.gameObject.SetActive(false);
    }
}
