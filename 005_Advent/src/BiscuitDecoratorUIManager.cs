/*
 * Shows and hides the biscuit decorator's canvases and modals: the builder UI, the level select
 * screen, the hint popup, the exit confirmations and a completion modal created fresh for each
 * finished game. The completion modal's buttons are wired here to return to level select, replay,
 * advance through the level select manager, or open the share canvas. A shared overlay is toggled
 * together with the hint and completion modals.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class BiscuitDecoratorUIManager : MonoBehaviour
{
    [SerializeField] private bool hideBuilderUIOnStart = true;
    [SerializeField] private Canvas builderCanvas;
    [SerializeField] private Canvas levelSelectCanvas;
    [SerializeField] private BuilderTrayHandler trayHandler;
    [SerializeField] private GameObject overlay;
    [SerializeField] private ConfirmModal exitConfirmModal;

    [Header("Hint")]
    [SerializeField] private GameObject hintModal;
    [SerializeField] private Image hintImage;

    [Header("Game Completion")]
    [SerializeField] private GameObject gameCompletionPrefab;
    [SerializeField] private GameObject gameCompletionModalParent;
    [SerializeField] private BiscuitDecoratorBuildShare builderShare;
    [HideInInspector] private BiscuitDecoratorGameCompletionModal gameCompletionModal;

    [Header("Builder Menus Mobile Adjustment")]
    [SerializeField] private float mobileBuilderMenuYOffset;
    [SerializeField] private RectTransform leftBuilderMenu;
    [SerializeField] private RectTransform RightBuilderMenu;
    [SerializeField] private float mobileFinishedButtonYOffset;
    [SerializeField] private RectTransform finishedButton;

    private void Start()
    {
        // The overlay is checked here, but ViewHint and HideGameCompletionModal expect it to be
        // assigned.
        if (overlay)
        {
            overlay.SetActive(false);
        }

        if (hideBuilderUIOnStart)
        {
            ViewBuilderUI(false);
        }

        // On mobile the side menus and the finished button are shifted vertically by inspector
        // offsets; Start runs once, so the shift does not accumulate.
        if (DeviceUtils.isMobile())
        {
            leftBuilderMenu.Translate(0, mobileBuilderMenuYOffset, 0);
            RightBuilderMenu.Translate(0, mobileBuilderMenuYOffset, 0);
            finishedButton.Translate(0, mobileFinishedButtonYOffset, 0);
        }
    }

    public void UpdateBuilderTrays()
    {
        trayHandler.FillTrays();
    }

    public void ViewBuilderUI(bool show)
    {
        builderCanvas.gameObject.SetActive(show);
    }

    public void ViewLevelSelectScreen(bool show)
    {
        levelSelectCanvas.gameObject.SetActive(show);
    }

    public void ViewHint(bool show)
    {

        overlay.SetActive(show);
        hintModal.SetActive(show);
    }

    public BiscuitDecoratorGameCompletionModal ViewGameCompletionModal(int level, BiscuitGradeReport gradeReport, Texture2D userTexture, Sprite targetSprite)
    {
        // A new modal instance is made on every call and destroyed in HideGameCompletionModal, so
        // the listeners added below go away with it instead of piling up.
        GameObject obj = Instantiate(gameCompletionPrefab, gameCompletionModalParent.transform);
        gameCompletionModal = obj.GetComponent<BiscuitDecoratorGameCompletionModal>();
        if (gameCompletionModal)
        {
            gameCompletionModal.Setup(level, gradeReport, userTexture, targetSprite, overlay);
            gameCompletionModal.onSelectLevel.AddListener(() =>
            {
                ViewLevelSelectScreen(true);
                HideGameCompletionModal();
            });
            gameCompletionModal.onPlayAgain.AddListener(() =>
            {
                HideGameCompletionModal();
            });
            gameCompletionModal.onNextLevel.AddListener(() =>
           {
               // Advances the level select manager's current level, which also activates the level
               // select object and animates in the next card, before the screen is shown.
               levelSelectCanvas.GetComponent<LevelSelectManager>().NextLevel();
               ViewLevelSelectScreen(true);
               HideGameCompletionModal();
           });
            gameCompletionModal.onShare.AddListener(() =>
            {
                builderShare.OpenShareCanvas(level, userTexture);
            });

            gameCompletionModal.ShowModal();
            return gameCompletionModal;
        }

        // Returns null if the prefab has no completion modal component.
        return null;
    }

    public void HideGameCompletionModal()
    {
        // Only the most recently created modal is tracked, so only that one is destroyed.
        overlay.SetActive(false);
        if (gameCompletionModal)
        {
            Destroy(gameCompletionModal.gameObject);
        }
    }

    public void ShowHint(Sprite biscuitImage)
    {
        hintImage.sprite = biscuitImage;
        ViewHint(true);
    }

    public void onConfirmReturnToLevelSelect()
    {
        exitConfirmModal.SetupModal(
            () =>
            {
                // Confirming plays the confirm sound through the SFX manager's event and reopens
                // level select; the cancel callback does nothing.
                EventManager.instance.DispatchEvent(BiscuitDecoratorSFXManager.BISCUIT_CONFIRM_SFX);
                ViewLevelSelectScreen(true);
            },
            () => { return; });
        exitConfirmModal.showModal();
    }

    public void onConfirmExit()
    {
        exitConfirmModal.SetupModal(
            () =>
            {
                // Leaves the game entirely through the scene navigator instead of returning to
                // level select.
                SceneNavigator.GoToLastHub();
            },
            () => { return; });
        exitConfirmModal.showModal();
    }
}
