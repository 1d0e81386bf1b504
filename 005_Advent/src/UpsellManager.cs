/*
 * Controls the upsell overlay and gift-code activation. Start shows the logged-in or the anonymous
 * button set, depending on whether OauthToken and JANUSUserID are stored. It then subscribes to
 * the IAPStore purchase and restore events, which OnDestroy removes again, and shows the upsell
 * with the activation page hidden. Activate sends the code as JSON with a PUT, then fetches the
 * user's digital gifts with a GET. CheckAgainMobile repeats that GET with checkingAgain set, after
 * which CheckAgainHandler either unlocks the calendar or shows a failure.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using TMPro;

using Advent.Core;
using Advent.IAP;

using TimeSpan = System.TimeSpan;
using DateTime = System.DateTime;

public class UpsellManager : MonoBehaviour, IActivatable
{
   [SerializeField] LoginPage activateScreen;
   [SerializeField] LoginPage haveTroubleScreen;

   public Button CheckAgainMobileButton;
   public TMP_Text CheckAgainMobileButtonText;
   public LoginUIErrorMessage MobileCheckAgainFailure;

   public GameObject[] LoggedInButtons;
   public GameObject[] AnonButtons;
   public GameObject[] itemsToDisableOnCheckAccount;

   [SerializeField]
   GameObject upsellScreen;

   /// <summary>
   /// Set by Activate just before ActivateAttempt starts, and read by it for the request body.
   /// </summary>
   string activationCode;

   private void Start()
   {
      if (!string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken", "")) && !string.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID", "")))
      {
         ToggleButtons(LoggedInButtons, true);
         ToggleButtons(AnonButtons, false);
      }
      else
      {
         ToggleButtons(LoggedInButtons, false);
         ToggleButtons(AnonButtons, true);
      }

      // Static events outlive this object, so OnDestroy must remove these same handlers.
      IAPStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
      IAPStore.purchaseSucceededEvent += IAPSuccess;

      upsellScreen.SetActive(true);
      activateScreen.Hide();
   }


   private void OnDestroy()
   {
      IAPStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
      IAPStore.purchaseSucceededEvent -= IAPSuccess;
   }

   public void Activate(string code)
   {
      activationCode = code;
      StartCoroutine(ActivateAttempt());
   }

   IEnumerator<UnityWebRequestAsyncOperation> ActivateAttempt()
   {
      if (IsInternetConnectionLost())
      {
         DisplayInternetError();
         yield break;
      }

      ActivationData Data = new ActivationData();

      Data.activation_key = activationCode;

      string PostData = JsonUtility.ToJson(Data);

      // The same gift-activation URL, with URL-escaped user ID and token, serves this PUT and the
      // GET in GiftActivationCheckAttempt.
      UnityWebRequest request = UnityWebRequest.Put(string.Format(LoginConfig.GiftActivationRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")), UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), LoginConfig.clientID), PostData);
      request.SetRequestHeader("Content-Type", "application/json");

      yield return request.SendWebRequest();

      if (request.isNetworkError || request.isHttpError)
      {
         // Any network or HTTP error is reported on the activation page as a generic
         // missing-or-invalid message.
         activateScreen.OnLoginError(new LoginErrorMessageEvent("Some required information is either missing or invalid. Please try again."));
      }
      else
      {
         // Started without checkingAgain, so the gift list is fetched but its result is not acted
         // on.
         StartCoroutine(GiftActivationCheckAttempt());
      }
   }

   IEnumerator<UnityWebRequestAsyncOperation> GiftActivationCheckAttempt(bool checkingAgain = false)
   {
      if (IsInternetConnectionLost())
      {
         DisplayInternetError();
         yield break;
      }

      UnityWebRequest GiftRequest = UnityWebRequest.Get(
         string.Format(LoginConfig.GiftActivationRequest,
         UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")),
         UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")),
         LoginConfig.clientID));

      yield return GiftRequest.SendWebRequest();

      if (GiftRequest.isNetworkError || GiftRequest.isHttpError)
      {
         DisplayInternetError();
      }
      else
      {
         Debug.Log(GiftRequest.downloadHandler.text);
         var Gifts = JsonUtility.FromJson<OwnedDigitalGifts>(GiftRequest.downloadHandler.text);
         OwnedDGCheck(Gifts, checkingAgain);
      }

   }

   /// <summary>
   /// A gift counts as created when its item_id is in AcceptableGiftWords, and as redeemed when it
   /// also has a status in AcceptableRedeemWords; the loop stops at the first redeemed gift. For
   /// example, an accepted item with an unlisted status sets only Created, and a later accepted
   /// item with a listed status sets both and breaks.
   /// </summary>
   void OwnedDGCheck(OwnedDigitalGifts giftJson, bool checkingAgain)
   {
      bool Redeemed = false;
      bool Created = false;
      for (int i = 0; i < giftJson.owned_digital_gifts.Length; i++)
      {
         if (LoginConfig.AcceptableGiftWords.Contains(giftJson.owned_digital_gifts[i].item_id))
         {
            Created = true;
            if (LoginConfig.AcceptableRedeemWords.Contains(giftJson.owned_digital_gifts[i].status))
            {
               Redeemed = true;
               break;
            }
         }
      }

      if (checkingAgain)
      {
         CheckAgainHandler(Redeemed, Created);
      }
   }

   void CheckAgainHandler(bool redeemed, bool created)
   {
      // Redeemed unlocks the full calendar, records the purchase on this device and advances.
      if (redeemed)
      {
         AccessControl.SetFullCalendarExperienceUnlock();
         AccessControl.SetLocalDeviceSuccessfullyPurchased();
         AccessControl.AdvanceAfterValidation();
      }
      else if (created)
      {
         // The created-but-unredeemed case and the no-gift case show the same failure and reset
         // the button in the same way.
         MobileCheckAgainFailure.Display();

         CheckAgainMobileButton.interactable = true;
         CheckAgainMobileButtonText.text = "Check my account";
      }
      else
      {
         MobileCheckAgainFailure.Display();

         CheckAgainMobileButton.interactable = true;
         CheckAgainMobileButtonText.text = "Check my account";
      }

      // Runs in every branch, undoing the disabling done in CheckAgainMobile.
      ToggleItemsOnCheckAgain(true);
   }

   static bool IsInternetConnectionLost()
   {
      return Application.internetReachability == NetworkReachability.NotReachable;
   }

   void DisplayInternetError()
   {
   }

   void ToggleItemsOnCheckAgain(bool active)
   {
      foreach (GameObject interactableObject in itemsToDisableOnCheckAccount)
      {
         CanvasGroup canvasGroup = interactableObject.GetOrAddComponent<CanvasGroup>();
         canvasGroup.interactable = active;
         canvasGroup.alpha = active ? 1 : 0.5f;
      }
   }

   /// <summary>
   /// Disables the page and shows Checking... until CheckAgainHandler restores it.
   /// </summary>
   public void CheckAgainMobile()
   {
      MobileCheckAgainFailure.Hide();
      ToggleItemsOnCheckAgain(false);
      CheckAgainMobileButton.interactable = false;
      CheckAgainMobileButtonText.text = "Checking...";

      StartCoroutine(GiftActivationCheckAttempt(true));
   }

   public void ToggleActivateScreen(bool show)
   {
      if (show)
      {
         activateScreen.Show();
      }
      else
      {
         activateScreen.Hide();
      }
      // The activation page and the upsell screen are always shown opposite each other.
      upsellScreen.SetActive(!show);
   }

   public void ToggleHavingTroublePage(bool show)
   {
      if (show)
      {
         activateScreen.Hide();
         haveTroubleScreen.Show();
      }
      else
      {
         activateScreen.Show();
         haveTroubleScreen.Hide();
      }
   }

   public void GoToLoginScene()
   {
      AccessControl.Logout();
      SceneNavigator.GoToScene("LoginScreen", SceneTransitionType.CutToInstant);
   }

   /// <summary>
   /// Stays in this scene: after logout it flags the user as anonymous and swaps to the anonymous
   /// buttons.
   /// </summary>
   public void LogoutButton()
   {
      AccessControl.Logout();
      PlayerPrefs.SetInt("AnonUser", 1);
      ToggleButtons(LoggedInButtons, false);
      ToggleButtons(AnonButtons, true);
   }

   public void OpenLearnMoreLink()
   {
      Application.OpenURL(LoginConfig.adventLearnMoreLink);
   }

   public void OpenOnlineActivateLink()
   {
      Application.OpenURL(LoginConfig.ActivateOnlineURL);
   }

   public void CloseUpsell()
   {
      // Destroying the parent takes this component with it, which triggers the unsubscription in
      // OnDestroy.
      Destroy(transform.parent.gameObject);
   }

   /// <summary>
   /// Closes for any product passed by purchaseSucceededEvent.
   /// </summary>
   public void IAPSuccess(Product product)
   {
      CloseUpsell();
   }


   public void OnRestorePurchasesFinished(bool successful)
   {
      // Closes only when the restore succeeded and IAP.Instance.AdventIsPurchased is also true.
      if (successful && IAP.Instance.AdventIsPurchased)
      {
         CloseUpsell();
      }
   }

   private void ToggleButtons(GameObject[] buttons, bool active)
   {
      foreach (GameObject button in buttons) { button.SetActive(active); }
   }
}
