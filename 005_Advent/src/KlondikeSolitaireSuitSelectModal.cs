/*
 * Lets the player choose one-card or three-card draw for Klondike, where 0 means one card and 1
 * means three. The pending choice is kept in selectedOption and shown with radio-button sprites;
 * nothing is saved until Confirm. A confirmed choice that differs from the current one goes into
 * the static index and PlayerPrefs, and then the active scene reloads so Klondike starts with the
 * new game file. The modal shows in a first-run mode with no close option and a back button, or in
 * a game-option mode with a close button and a warning that the current game ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Advent.Core;

public class KlondikeSolitaireSuitSelectModal : MonoBehaviour {
   [SerializeField]
   private Sprite radioButtonActiveSprite;
   [SerializeField]
   private Sprite radioButtonInactiveSprite;

   public GameObject closeButton;
   public Button overlayButton;
   public RectTransform backButton;

   public SuitButton[] suitButtons;

   public TMP_Text message;

   // callbacks:

   public Action onCloseModal;
   public Action onOpenModal;
   public Action onConfirmAndClose;
   public Action<int> onSelectOption;

   [Serializable]
   public class SuitButton {
      public GameObject button;
      public Image radioButton;
   }

   private int selectedOption;

   private void Awake() {
      // The chained assignment sets both the shared static index and the pending choice from the
      // stored preference, which defaults to 0.
      KlondikeSolitaireComponent.SelectedKlondikeCardIndex = selectedOption = PlayerPrefs.GetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, 0);
      if (KlondikeSolitaireComponent.SelectedKlondikeCardIndex == 1) {
         Select3Cards();
      }
      else {
         Select1Card();
      }
      // Awake always leaves the modal in game-option mode; first-run mode is only set by
      // OpenModalFirstRunMode.
      SetToGameOptionMode();
   }

   // #########################
   // MODAL CONTROLS / CONTEXTS
   // #########################

   public void CloseModal() {
      gameObject.SetActive(false);
      onCloseModal?.Invoke();
      OverrideAutomaticallyAttachedCanvasGroup(false);
   }

   public void OpenModalFirstRunMode() {
      OpenModal();
      SetToFirstRunMode();
   }

   /// <summary>
   /// The radio buttons are reset from the committed index, so a choice left unconfirmed at the
   /// last opening is dropped.
   /// </summary>
   public void OpenModalGameOptionMode() {
      OpenModal();
      if (KlondikeSolitaireComponent.SelectedKlondikeCardIndex == 1) {
         Select3Cards();
      }
      else {
         Select1Card();
      }
      SetToGameOptionMode();
   }

   private void OpenModal() {
      gameObject.SetActive(true);
      onOpenModal?.Invoke();
      OverrideAutomaticallyAttachedCanvasGroup(true);
   }

   /// <summary>
   /// If a CanvasGroup is present, its alpha, raycast blocking and interactability follow
   /// visibility. Without one, only SetActive affects the modal.
   /// </summary>
   private void OverrideAutomaticallyAttachedCanvasGroup(bool visible) {
      CanvasGroup cp = null;
      if (TryGetComponent(out cp)) {
         cp.alpha = visible ? 1 : 0;
         cp.blocksRaycasts = cp.interactable = visible;
      }
   }

   /// <summary>
   /// Displays 1,3 draw prompt.
   /// </summary>
   private void SetToFirstRunMode() {
      SetMessage("Select the number of cards dealt from the deck.");
      ShowCloseButton(false);
      if (backButton) {
         backButton.gameObject.SetActive(true);
      }
   }

   /// <summary>
   /// Displays 1,3 cards modal when changing mode in game.
   /// </summary>
   private void SetToGameOptionMode() {
      SetMessage($"Changing the number of cards dealt will end the current game.\nProgress will be lost.");
      ShowCloseButton(true);
      if (backButton) {
         backButton.gameObject.SetActive(false);
      }
   }

   public void Confirm() {
      CloseModal();
      onConfirmAndClose?.Invoke();
      // When the choice equals the current mode, the modal only closes. Unity's LoadScene finishes
      // on the next frame, so the sound flag set after the call is already in place when the new
      // scene starts.
      if (selectedOption != KlondikeSolitaireComponent.SelectedKlondikeCardIndex) {
         KlondikeSolitaireComponent.SelectedKlondikeCardIndex = selectedOption;
         PlayerPrefs.SetInt(KlondikeSolitaireComponent.PREFERRED_KLONDIKE_CARD_KEY, selectedOption);//remember for next time they play klondike
         SceneManager.LoadScene(SceneManager.GetActiveScene().name);
         SolitaireComponent.PlayNewGameSound = true;
      }
   }

   public void Select1Card() {
      PressedRadioButton(0);
   }

   public void Select3Cards() {
      PressedRadioButton(1);
   }

   private void PressedRadioButton(int value) {
      // The option is only remembered here; Confirm is what commits it.
      selectedOption = value;//we remembler but don't deselect so the player can change their mind, the deselect will occur on confirm
      ShowSelectedSuitButton(value);
      onSelectOption?.Invoke(value);
   }

   /// <summary>
   /// Button order matches the option values: 0 for one card, 1 for three cards. A value in range
   /// marks exactly one button as active; any other value leaves all of them inactive.
   /// </summary>
   public void ShowSelectedSuitButton(int value) {
      for (int i = 0; i < suitButtons.Length; i++) {
         if (i == value) {
            suitButtons[i].radioButton.sprite = radioButtonActiveSprite;
         }
         else {
            suitButtons[i].radioButton.sprite = radioButtonInactiveSprite;
         }
      }
   }

   public void SetMessage(string text) {
      if (message != null) {
         message.text = text;
      }
   }

   public void ShowCloseButton(bool active) {
      if (closeButton != null) {
         closeButton.SetActive(active); // we use set active, because the close button could be different stuff. If you need to swap the button to a non gameobject, we can swap this to show stuff.
      }
      if (overlayButton != null) {
         // Old listeners are cleared first so repeated calls don't add CloseModal more than once.
         // The overlay closes the modal only in the mode where the close button is shown.
         overlayButton.onClick.RemoveAllListeners();
         if (active) {
            overlayButton.onClick.AddListener(CloseModal);
         }
         overlayButton.interactable = active;
      }
   }
}
