/*
 * Configures and shows the level-complete modal for the word game. CompletedLevel sets the title,
 * hides every button and re-enables up to three with text and click actions chosen by whether this
 * was a daily challenge and whether the level was the last in its category. Each navigation action
 * also hides the modal.
 */
using ZaldaTix.WordGame;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class WordGameCompleteModal : MonoBehaviour
{
    public TMP_Text title;
    public GameObject normalMessage;
    public GameObject starMessage;
    public WordGameCompleteModalButton[] buttons;
    public Sprite fillSprite;
    public Sprite outlineSprite;
    public Color fillTextColor;
    public Color outlineTextColor;
    public ZaldaTix.WordGame.GameManager gameManager;
    public Advent.Core.SceneNavigationComponent sceneNav;

    private class ButtonInfo
    {
        public bool outlineMode;
        public string text;
        public UnityAction onClickAction;
    }



    public void CompletedLevel(bool isDailyChallenge, int puzzleIndex, bool lastPuzzleInCategory)
    {
        // normal mode or play on / advance to next level mode or star mode
        title.text = isDailyChallenge ? "daily challenge" : string.Format("level {0}", puzzleIndex + 1);
        // starMode is computed, but starMessage is hidden and normalMessage shown regardless.
        bool starMode = lastPuzzleInCategory && !isDailyChallenge;
        normalMessage.SetActive(true);
        starMessage.SetActive(false);

        // Hides all buttons first so any slot not set below stays hidden; the daily challenge uses
        // only two.
        ClearButtons();
        SetButton(buttons[0],
            new ButtonInfo()
            {
                outlineMode = !isDailyChallenge,
                text = "Done playing",
                onClickAction = sceneNav.GoToHomebase,
            }
        );
        // A regular level with more to come offers Next level; a daily challenge or the last level
        // in a category offers Categories in the same slot.
        if (!isDailyChallenge && !lastPuzzleInCategory)
        {
            SetButton(buttons[1],
                new ButtonInfo()
                {
                    outlineMode = false,
                    text = "Next level",
                    onClickAction = GoToNextLevel,
                }
            );
        }
        else
        {
            SetButton(buttons[1],
                new ButtonInfo()
                {
                    outlineMode = false,
                    text = "Categories",
                    onClickAction = GoToCategorySelect,
                }
            );
        }
        if (!isDailyChallenge)
        {
            // buttons needs at least three entries for regular levels.
            SetButton(buttons[2],
                new ButtonInfo()
                {
                    outlineMode = true,
                    text = "Select level",
                    onClickAction = GoToLevelSelect,
                }
            );
        }

        ShowModal();
    }

    private void GoToNextLevel()
    {
        SingletonComponent<ZaldaTix.WordGame.GameManager>.Instance.OnCompleteScreenShown();
        HideModal();
    }

    private void GoToLevelSelect()
    {
        // Shows the cottageCategories screen with the active category passed as the last argument.
        SingletonComponent<UIScreenController>.Instance.Show("cottageCategories", false, false, false, Tween.TweenStyle.EaseIn, null, gameManager.ActiveCategory);
        HideModal();
    }

    private void GoToCategorySelect()
    {
        SingletonComponent<UIScreenController>.Instance.ShowDefault("main");
        HideModal();
    }

    // === modal control methods

    private void ClearButtons()
    {
        foreach (WordGameCompleteModalButton button in buttons)
        {
            button.button.gameObject.SetActive(false);
            // Removing listeners keeps actions from a previous completion from firing again.
            button.button.onClick.RemoveAllListeners();
        }
    }

    public void ShowModal()
    {
        gameObject.SetActive(true);
    }

    public void HideModal()
    {
        gameObject.SetActive(false);
    }

    // === utility methods

    private void SetButton(WordGameCompleteModalButton btn, ButtonInfo info)
    {
        btn.button.gameObject.SetActive(true);
        btn.buttontext.text = info.text;
        btn.button.onClick.RemoveAllListeners();
        // Clearing before adding means exactly one action is attached, even if the button is
        // reused across completions.
        btn.button.onClick.AddListener(info.onClickAction);

        // check if button has on-click sound
        OnClickSound sound = btn.GetComponent<OnClickSound>();
        // The click sound is added only if an OnClickSound component on the button is active and
        // enabled, and it runs after the navigation action.
        if (sound != null && sound.isActiveAndEnabled)
        {
            btn.button.onClick.AddListener(sound.OnClick);
        }
    }
}
