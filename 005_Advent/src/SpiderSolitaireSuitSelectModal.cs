/*
 * Suit-count picker for Spider Solitaire, opened either in first-run mode without the close button
 * or overlay dismissal, or as a closable game option. The choice (0, 1 or 2 for one, two or four
 * suits) stays in selectedOption until Confirm. Only if it differs from
 * SpiderSolitaireComponent.SelectedSpiderSuitIndex is it written there and to PlayerPrefs, and the
 * scene reloaded. Callers attach the on* actions to hear about open, close, selection and confirm.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpiderSolitaireSuitSelectModal : MonoBehaviour
{
    public GameObject closeButton;
    public Button overlayButton;

    public SuitButton[] suitButtons;

    [Serializable]
    public class SuitButton
    {
        public GameObject button;
        public Image radioButton;
    }

    public TMP_Text message;

    [SerializeField] private Sprite radioButtonActiveSprite;
    [SerializeField] private Sprite radioButtonInactiveSprite;

    public Action onCloseModal;
    public Action onOpenModal;
    public Action onConfirmAndClose;
    public Action<int> onSelectOption;

    private int selectedOption;

    private void Awake()
    {
        // Defaults to 0 (one suit) when nothing has been saved.
        int suitSelected = PlayerPrefs.GetInt("PreferredSpiderSuit", 0);

        this.selectedOption = suitSelected;
        
        SpiderSolitaireComponent.SelectedSpiderSuitIndex = suitSelected;


        // A stored value other than 1 or 2 shows the one-suit button and sets selectedOption to 0.
        // The shared index keeps the stored value, so a later Confirm sees the two differ.
        switch (SpiderSolitaireComponent.SelectedSpiderSuitIndex)
        {
            case 2:
                Select4Suit();
                break;
            case 1:
                Select2Suit();
                break;
            case 0:
            default:
                Select1Suit();
                break;
        }

        // The modal starts in game-option mode; OpenModalFirstRunMode switches it when called.
        SetToGameOptionMode();
    }

    public void CloseModal()
    {
        gameObject.SetActive(false);
        onCloseModal?.Invoke();
    }

    public void OpenModalFirstRunMode()
    {
        OpenModal();
        SetToFirstRunMode();
    }
    
    public void OpenModalGameOptionMode()
    {
        OpenModal();
        SetToGameOptionMode();
    }

    private void OpenModal()
    {
        gameObject.SetActive(true);
        onOpenModal?.Invoke();
    }

    private void SetToFirstRunMode()
    {
        SetMessage("Select the number of suits you want to play with.");
        ShowCloseButton(false);
    }

    private void SetToGameOptionMode()
    {
        SetMessage("Changing games will end your current game.\nYour progress will be lost.");
        ShowCloseButton(true);
    }

    public void Confirm()
    {
        // Closing first means onCloseModal fires before onConfirmAndClose.
        CloseModal();
        onConfirmAndClose?.Invoke();
        if (this.selectedOption != SpiderSolitaireComponent.SelectedSpiderSuitIndex)
        {
            SpiderSolitaireComponent.SelectedSpiderSuitIndex = selectedOption;
            PlayerPrefs.SetInt("PreferredSpiderSuit", this.selectedOption);

            // Reloading the active scene by name starts a new game with the new suit count. Unity
            // completes this load on the next frame, so the sound flag set below is in place for
            // it.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            SolitaireComponent.PlayNewGameSound = true;

        }
    }

    public void Select1Suit()
    {
        PressedRadioButton(0);
    }

    public void Select2Suit()
    {
        PressedRadioButton(1);
    }

    public void Select4Suit()
    {
        PressedRadioButton(2);
    }

    private void PressedRadioButton(int value)
    {
        this.selectedOption = value;
        ShowSelectedSuitButton(value);
        onSelectOption?.Invoke(value);
    }

    public void ShowSelectedSuitButton(int value)
    {
        // Array positions must match option values 0, 1 and 2. A value with no matching position
        // leaves every radio button inactive.
        for (var i = 0; i < this.suitButtons.Length; i++)
        {
            Image image = this.suitButtons[i].radioButton;
            if (i == value)
            {
                image.sprite = this.radioButtonActiveSprite;
                continue;
            }

            image.sprite = this.radioButtonInactiveSprite;
        }
    }

    public void SetMessage(string text)
    {
        if (this.message != null)
        {
            this.message.text = text;
        }
    }

    public void ShowCloseButton(bool active)
    {
        if (closeButton != null)
        {
            closeButton.SetActive(active);
        }

        if (overlayButton != null)
        {
            // Listeners are cleared first so repeated mode switches never stack CloseModal. With
            // active false, the overlay gets no listener and stops responding.
            overlayButton.onClick.RemoveAllListeners();
            if (active)
            {
                overlayButton.onClick.AddListener(CloseModal);
            }

            overlayButton.interactable = active;
        }
    }
}
