/*
 * Drives the level select screen around one visible card for currentLevel. The card is rebuilt
 * when the screen is re-enabled or a specific level is requested by event, and a swap is animated
 * when paging forward or back through unlocked levels. The manager also opens a device-specific
 * level list modal, and fades in a star baker modal when the game manager reports that status.
 * Each card's start button calls back into the game manager to play the shown level.
 */
using Advent.Core;
using DG.Tweening;
using System.Collections;
using UnityEngine;
public class LevelSelectManager : MonoBehaviour
{
    /// <summary>
    /// Dispatched by level list buttons with a StartGameEventData payload naming the level to show.
    /// </summary>
    public static string SHOW_GAME_LEVEL_CARD_EVENT = "ShowLevelCard";

    [SerializeField] public BiscuitDecoratorGameManager gameManager;
    [SerializeField] private GameObject biscuitCardPrefab;
    [SerializeField] private GameObject biscuitCardParent;

    [Header("Level Select Modal")]
    [SerializeField] private GameObject desktopLevelSelectModal;
    [SerializeField] private GameObject mobileLevelSelectModal;
    private LevelSelectModal levelSelectModal;

    [Header("Star Baker Modal")]
    [SerializeField] private CanvasGroup starBakerGroup;
    [SerializeField] private float modalFadeTime;

    [Header("Biscuit Card Animation")]
    [SerializeField] private Vector3 newCardStartAngle;
    [SerializeField] private Vector3 newCardStartPosition;
    [SerializeField] private Vector3 newCardStartAngleLeft;
    [SerializeField] private Vector3 newCardStartPositionLeft;
    [SerializeField] private float cardFadeTime;
    [SerializeField] private float newCardFadeTime;
    [SerializeField] private float cardMoveTime;

    // Level Tracking
    int currentLevel = 0;
    private GameObject currentBiscuitCard;

    void Start()
    {
        starBakerGroup.alpha = 0;
        starBakerGroup.interactable = false;
        starBakerGroup.blocksRaycasts = false;

        EventManager.instance.AddEventListener(SHOW_GAME_LEVEL_CARD_EVENT, onShowSpecificLevel);
    }

    private void OnEnable()
    {
        // Rebuilding on every enable makes the card re-read the saved grade, for example after a
        // game ends.
        if(currentBiscuitCard)
        {
            Destroy(currentBiscuitCard);
        }
        currentBiscuitCard = CreateBiscuitLevelCard(currentLevel);

        if(gameManager.CheckStarBakerStatus())
        {
            // Records the star baker modal as seen in PlayerPrefs under the game manager's key,
            // then fades it in.
            PlayerPrefs.SetInt(gameManager.STAR_BAKER_SEEN_KEY, 1);
            ShowStarBakerModal();
        }
    }

    private GameObject CreateBiscuitLevelCard(int level)
    {
        GameObject cardObj = Instantiate(biscuitCardPrefab, biscuitCardParent.transform);
        // Every caller here passes currentLevel, which SetupCard and the click handler also read,
        // so the image, the saved data and the started level match.
        cardObj.GetComponent<LevelSelectCard>().SetupCard(currentLevel, gameManager.gameInfo.gameLevelImages[level]);
        cardObj.GetComponent<LevelSelectCard>().startGameButton.onClick.AddListener(() =>
        {
            gameManager.sfxManager.PlayLevelSelectSFX();
            gameManager.StartGame(currentLevel);
        }); // sets the start game to play the designated level
        return cardObj;
    }

    public void NextLevel()
    {
        // Wraps forward within the unlocked levels; e.g. with 3 unlocked, level 2 goes to 0.
        if(currentLevel + 1 >= gameManager.currentlyUnlockedLevels)
        {
            currentLevel = 0;
        }
        else
        {
            currentLevel++;
        }

        // StartCoroutine needs an active object; if it was inactive, this also runs OnEnable,
        // which rebuilds the current card before the new one is made.
        this.gameObject.SetActive(true);
        GameObject newObj = CreateBiscuitLevelCard(currentLevel);

        StartCoroutine(AnimateNewLevelCard(newObj, currentBiscuitCard));
    }

    public void PreviousLevel()
    {
        // Wraps backward; e.g. from level 0 with 3 unlocked, it goes to level 2.
        if (currentLevel - 1 < 0)
        {
            currentLevel = gameManager.currentlyUnlockedLevels - 1;
        }
        else
        {
            currentLevel--;
        }

        GameObject newObj = CreateBiscuitLevelCard(currentLevel);

        StartCoroutine(AnimateNewLevelCard(newObj, currentBiscuitCard, true));
    }

    IEnumerator AnimateNewLevelCard(GameObject newCard, GameObject oldCard, bool animateToRight = false)
    {
        // The new card slides to where the old one sits, starting from an inspector pose chosen by
        // direction.
        var currentPos = oldCard.transform.localPosition;
        var newGroup = newCard.GetComponent<CanvasGroup>();
        var oldGroup = oldCard.GetComponent<CanvasGroup>();

        if (newGroup == null)
        {
            newGroup = newCard.AddComponent<CanvasGroup>();
        }

        if (oldGroup == null)
        {
            oldGroup = oldCard.AddComponent<CanvasGroup>();
        }

        // set the new card start
        newGroup.alpha = 0;
        newGroup.interactable = false;
        oldGroup.interactable = false;

        if (!animateToRight)
        {
            newCard.transform.localPosition = newCardStartPosition;
            newCard.transform.localEulerAngles = newCardStartAngle;
        }
        else
        {
            newCard.transform.localPosition = newCardStartPositionLeft;
            newCard.transform.localEulerAngles = newCardStartAngleLeft;
        }
        

        Sequence s = DOTween.Sequence();

        s.Append(newGroup.DOFade(1, newCardFadeTime)); // fade in the new card

        s.Join(newCard.transform.DOLocalMove(currentPos, cardMoveTime).SetEase(Ease.OutSine)); // move the new card into position while it fades in
        s.Join(newCard.transform.DOLocalRotate(Vector3.zero, cardMoveTime, RotateMode.Fast)); // rotate the new card into position while it fades in

        s.Join(oldGroup.DOFade(0, cardFadeTime)); // fade the old card out

        gameManager.sfxManager.PlayPageSwapSFX();

        // Cleanup waits for the whole sequence, so the new card stays non-interactive until it has
        // landed.
        yield return (s.WaitForCompletion());
        // once the animation is complete do the clean up
        newGroup.interactable = true;
        Destroy(currentBiscuitCard); // destroy the old card
        currentBiscuitCard = newCard; // switch the new card in
    }

    public void ShowLevelSelectModal()
    {
        // Only one modal, the mobile or desktop variant, is made and then reused. Once destroyed,
        // either here or by the modal itself, it compares equal to null under Unity's overloaded
        // equality and is recreated.
        if (levelSelectModal == null)
        {
            GameObject modalObj;
            if (DeviceUtils.isMobile())
            {
                modalObj = Instantiate(mobileLevelSelectModal, this.transform);
            }
            else
            {
                modalObj = Instantiate(desktopLevelSelectModal, this.transform);
            }
            levelSelectModal = modalObj.GetComponent<LevelSelectModal>();
            levelSelectModal.SetGameManager(gameManager);
        }

        levelSelectModal.ShowModal();
    }

    public void HideLevelSelectModal()
    {
        Destroy(levelSelectModal.gameObject);
        levelSelectModal = null;
    }

    void onShowSpecificLevel(object e)
    {
        // The payload must be a StartGameEventData; the card is rebuilt at once, without
        // animation.
        var gameLevelTarget = (StartGameEventData)e;
        this.currentLevel = gameLevelTarget.gameLevel;
        if(currentBiscuitCard)
        {
            Destroy(currentBiscuitCard);
        }
        currentBiscuitCard = CreateBiscuitLevelCard(currentLevel);
    }

    void ShowStarBakerModal()
    {
        StartCoroutine(AnimateStarBakerModal());
    }

    IEnumerator AnimateStarBakerModal()
    {
        // Input stays blocked until the fade completes.
        var tween = starBakerGroup.DOFade(1, modalFadeTime);
        yield return (tween.WaitForCompletion());
        starBakerGroup.interactable = true;
        starBakerGroup.blocksRaycasts = true;
    }

    public void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(SHOW_GAME_LEVEL_CARD_EVENT, onShowSpecificLevel);
    }
}
