/*
 * Sets up one button in the level list as locked, unlocked but new, or completed, based on the
 * game manager's unlocked count and saved grade report. Locked levels get a tinted biscuit image
 * and no click handler. Clicking an unlocked level dispatches events that show that level's card
 * and close the list.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectModalButton : MonoBehaviour
{
    [SerializeField] private GameObject starsParent;
    [SerializeField] private GameObject[] stars;
    [SerializeField] private GameObject blueRibbon;
    [SerializeField] private GameObject newText;
    [SerializeField] private Image biscuitImage;
    [SerializeField] private TextMeshProUGUI levelText;

    [SerializeField] private Material tintMaterial;
    [SerializeField] private Color tintColor;

    /// <summary>
    /// Set tint to the sprite by default
    /// </summary>
    void Awake()
    {
        if (tintMaterial != null)
        {
            // Copies the material, so setting the tint on this button does not change other images
            // that share the asset.
            biscuitImage.material = new Material(tintMaterial);
            biscuitImage.material.SetColor("_TintColor", tintColor);
        }

        SetStars(0); // set the stars to blank
    }

    public void Setup(int level, BiscuitDecoratorGameManager gameManager)
    {
        levelText.text = (level + 1).ToString();
        biscuitImage.sprite = gameManager.gameInfo.gameLevelImages[level];
        // Levels below the unlocked count are playable; e.g. with 3 unlocked, indexes 0 to 2 are.
        if (level < gameManager.currentlyUnlockedLevels)
        {
            BiscuitGradeReport gradeReport = gameManager.GetLevelGradeReport(level);
            if (gradeReport != null)
            {
                // show their stars and ribbon status
                Completed(gradeReport);
            }
            else
            {
                // just show the picture and New!
                Unlock();
            }

            this.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Checked again at click time against the game manager's current unlocked count.
                if (level < gameManager.currentlyUnlockedLevels)
                {
                    EventManager.instance.DispatchEvent(LevelSelectManager.SHOW_GAME_LEVEL_CARD_EVENT, new StartGameEventData(level));
                    EventManager.instance.DispatchEvent(LevelSelectModal.HIDE_LEVEL_MODAL_EVENT, new { });
                }
            });
        }
        else
        {
            Lock();
        }
    }

    private void Completed(BiscuitGradeReport report)
    {
        SetStars(report.stars);
        starsParent.SetActive(true);
        newText.SetActive(false);
        blueRibbon.SetActive(report.blueRibbonAwarded);
        // A clear tint shows the biscuit without the locked tint colour.
        biscuitImage.material.SetColor("_TintColor", Color.clear);
    }

    private void Unlock()
    {
        newText.SetActive(true);
        blueRibbon.SetActive(false);
        starsParent.SetActive(false);
        biscuitImage.material.SetColor("_TintColor", Color.clear);
    }

    private void Lock()
    {
        starsParent.SetActive(false);
        blueRibbon.SetActive(false);
        newText.SetActive(false);
        // Locked levels use the inspector tint colour that Awake first applied.
        biscuitImage.material.SetColor("_TintColor", tintColor);
    }

    private void SetStars(int starsUnlocked)
    {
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
}
