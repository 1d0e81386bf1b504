/*
 * Fills one level card from saved progress. A stored JSON grade report under a per-level key
 * decides whether the card shows stars, ribbon and best time, or the new marker.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectCard : MonoBehaviour
{
    public Button startGameButton;
    [SerializeField] private Image biscuitImage;
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private TextMeshProUGUI levelText;

    [SerializeField] private GameObject[] itemsToHideOnUnplayed;

    [SerializeField] private GameObject[] stars;
    [SerializeField] private GameObject blueRibbon;
    [SerializeField] private GameObject newText;

    public void SetupCard(int level, Sprite image = null)
    {
        // Levels are zero-based internally, so level 0 is labeled 1.
        levelText.text = (level + 1).ToString();

        // An empty string means the level has no saved grade and is treated as unplayed.
        string data = PlayerPrefs.GetString("BiscuitDecoratorGrade_" + level, "");
        if (data != "")
        {
            BiscuitGradeReport gradeReport = JsonUtility.FromJson<BiscuitGradeReport>(data);
            PlayedLevelHelper(true);
            SetStars(gradeReport.stars);
            blueRibbon.SetActive(gradeReport.blueRibbonAwarded);
            timeText.text = BiscuitDecoratorTimer.GetTimerMask(gradeReport.time);
        }
        else
        {
            PlayedLevelHelper(false);
        }

        if (biscuitImage && image != null)
        {
            biscuitImage.sprite = image;
        }
    }

    void SetStars(int starsUnlocked)
    {
        // Turns on the first starsUnlocked stars; e.g. 2 with three stars shows stars 0 and 1, and
        // any value at or above the array length shows all of them.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starsUnlocked)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    private void PlayedLevelHelper(bool hasPlayed)
    {
        foreach (GameObject item in itemsToHideOnUnplayed)
        {
            item.SetActive(hasPlayed);
        }

        newText.SetActive(!hasPlayed);
    }

}
