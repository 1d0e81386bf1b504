/*
 * Shows a level-select entry as either its locked or unlocked parts, with a zero-padded one-based
 * number. A click starts that level in GameManager and shows the "game" screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZaldaTix.WordGame;

public class PuzzleButton : MonoBehaviour
{
    public GameObject LockedModeParts;
    public GameObject UnlockedModeParts;
    public TMP_Text lockLevelNumberText;
    public TMP_Text unlockLevelNumberText;
    public Image starGoldImage;
    public Image starWhiteImage;
    public bool locked;
    public string puzzleCategoryId;
    public int puzzleLevelNumber;

    public void SetLevelNumber(int number)
    {
        // "D2" pads to two digits: 3 shows "03", and 100 shows "100".
        lockLevelNumberText.text = unlockLevelNumberText.text = number.ToString("D2");
    }

    public void SetButtonStatus(string categoryId, int levelIndex, bool locked, bool starred)
    {
        this.puzzleCategoryId = categoryId;
        this.locked = locked;

        if (locked)
        {
            LockedModeParts.SetActive(true);
            UnlockedModeParts.SetActive(false);
        }
        else
        {
            UnlockedModeParts.SetActive(true);
            LockedModeParts.SetActive(false);

            // Stars are set only while unlocked. Locked buttons hide them along with the unlocked
            // parts.
            starGoldImage.enabled = starred;
            starWhiteImage.enabled = !starred;
        }

        puzzleLevelNumber = levelIndex;
        // The stored index is zero-based and the displayed number one-based, so index 0 shows
        // "01".
        SetLevelNumber(levelIndex + 1);
    }

    public void OnClick()
    {
        if (!locked)
        {
            ZaldaTix.WordGame.GameManager.Instance.StartLevel(puzzleCategoryId, puzzleLevelNumber);
            UIScreenController.Instance.Show("game", false, true, false, Tween.TweenStyle.EaseOut, null, null);
        }
    }
}
