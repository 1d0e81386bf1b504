/*
 * Activation-code page built on LoginPage. Awake shows the mobile buy and continue buttons only on
 * mobile devices, and continue advances straight through AccessControl without a code. Submitting
 * checks that the code is not blank, locks the page and clears errors, then passes the code to the
 * inspector-assigned manager when it implements IActivatable.
 */
using UnityEngine;
using UnityEngine.UI;

using Advent.Core;
using Advent.IAP;

public class ActivatePage : LoginPage
{
   [SerializeField] MonoBehaviour manager;
   
   [SerializeField] LoginInput codeTextInput;
   [SerializeField] Button buyNowButton;
   [SerializeField] Button havingTroubleButton;

   [SerializeField] CanvasGroup bodyText;
   [SerializeField] CanvasGroup dontHaveOneText;

   [Header("Mobile Only")]
   [SerializeField] Button mobileBuyNowButton;
   [SerializeField] Button mobileContinueButton;


   void Awake()
   {
      mobileBuyNowButton.gameObject.SetActive(DeviceUtils.isMobileDevice());
      mobileContinueButton.gameObject.SetActive(DeviceUtils.isMobileDevice());

      mobileContinueButton.onClick.AddListener(() =>
      {
         AccessControl.AdvanceAfterValidation();
      });
   }

   public override void Show()
   {
      base.Show();
      // The code field is emptied each time the page is shown.
      codeTextInput.Clear();
   }

   protected override void OnSubmitClicked()
   {
      if (!ValidateInput()) return;

      ToggleFields(false);
      ClearError();

      // manager is typed as MonoBehaviour, so the interface is checked at run time, and no code is
      // sent when the check fails.
      if(this.manager is IActivatable)
      {
         (this.manager as IActivatable).Activate(codeTextInput.InputField.text);
      }
   }

   public override void ToggleFields(bool active)
   {
      base.ToggleFields(active);

      if(active)
      {
         codeTextInput.Enable();
      }
      else
      {
         codeTextInput.Disable();
      }

      buyNowButton.interactable = active;
      // Disabled controls are dimmed to half opacity through a CanvasGroup on each button.
      buyNowButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;

      havingTroubleButton.interactable = active;
      havingTroubleButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;

      bodyText.alpha = active ? 1 : 0.5f;
      dontHaveOneText.alpha = active ? 1 : 0.5f;

      mobileBuyNowButton.interactable = active;
      mobileBuyNowButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;

      mobileContinueButton.interactable = active;
      mobileContinueButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1 : 0.5f;
   }

   protected override bool ValidateInput()
   {
      var isValid = true;

      // Input made only of whitespace counts as empty and gets the required-code error.
      if (string.IsNullOrWhiteSpace(codeTextInput.InputField.text))
      {
         codeTextInput.ShowError("Activation code is required");
         isValid = false;
      }

      return isValid;
   }
}
