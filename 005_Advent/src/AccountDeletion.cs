/*
 * Runs an account-deletion confirmation modal. Start wires the buttons and attaches the delete
 * handler only when both an OauthToken and a JANUSUserID are stored, and finishing an edit
 * re-checks the typed email to set whether delete is interactable. A delete click checks
 * reachability, sends an HTTP DELETE and switches the modal to a failure or a success layout. On
 * success it waits two seconds, wipes PlayerPrefs except the window size, logs out, loads the
 * login scene, destroys the modal and hides the settings menu.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using Advent.Core;

public class AccountDeletion : MonoBehaviour
{
    [SerializeField]
    private Button deleteButton;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button okayButton;
    [SerializeField]
    private TMP_InputField emailField;

    [SerializeField]
    private GameObject emailInputParent;
    [SerializeField]
    private GameObject successText;
    [SerializeField]
    private GameObject failureText;

    /// <summary>
    /// Plain string equality, so the match is exact and case-sensitive: emails that differ only in
    /// letter case do not match.
    /// </summary>
    private bool EnteredEmailMatchesLoggedInEmail => PlayerPrefs.GetString("LoggedInEmail") == emailField.text;

    // Start is called before the first frame update
    void Start()
    {
        cancelButton.onClick.AddListener(OnCancelClicked);
        okayButton.onClick.AddListener(OnOkayClicked);
        emailField.onEndEdit.AddListener(delegate (string _) { EnableDeleteButtonIfEmailMatches(); });

        // Without both values no click handler is attached, so a click never sends a request, even
        // if the email check later makes the button interactable.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken", "")) && !string.IsNullOrEmpty(PlayerPrefs.GetString("JANUSUserID", "")))
        {
            deleteButton.onClick.AddListener(OnDeleteButtonClicked);
        }
        else
        {
            deleteButton.interactable = false;
        }
    }

    private void EnableDeleteButtonIfEmailMatches()
    {
        deleteButton.interactable = EnteredEmailMatchesLoggedInEmail;
    }

    void OnDeleteButtonClicked()
    {
        StartCoroutine(SendAccountDeletionRequest());
    }

    IEnumerator<UnityWebRequestAsyncOperation> SendAccountDeletionRequest()
    {
        // Being offline is detected before the request is built, so nothing is sent and the
        // failure layout shows at once.
        if (IsInternetConnectionLost())
        {
            DisplayFailureState();
            yield break;
        }

        // The user ID and token are URL-escaped, then substituted with the client ID into the
        // LoginConfig format string.
        UnityWebRequest DeleteRequest = UnityWebRequest.Delete(
        string.Format(LoginConfig.AccountDeletionRequest, 
        UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")), 
        UnityWebRequest.EscapeURL(PlayerPrefs.GetString("OauthToken")), 
        LoginConfig.clientID));
        
        yield return DeleteRequest.SendWebRequest();

        // Transport failures and HTTP error status codes both lead to the failure layout.
        if (DeleteRequest.isNetworkError || DeleteRequest.isHttpError)
        {
            DisplayFailureState();
        }
        else
        {
            OnSuccesfulDelete();
        }
    }

    static bool IsInternetConnectionLost()
    {
        return Application.internetReachability == NetworkReachability.NotReachable;
    }

    void DisplayFailureState()
    {
        emailInputParent.SetActive(false);
        failureText.SetActive(true);
        deleteButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        okayButton.gameObject.SetActive(true);

    }

    void OnSuccesfulDelete()
    {
        StartCoroutine(DisplaySuccessTextAndLogoutAfterDelay());
    }

    void DisplaySuccessState()
    {
        emailInputParent.SetActive(false);
        successText.SetActive(true);
        deleteButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        okayButton.gameObject.SetActive(true);
        // Okay stays visible but cannot be clicked, so the modal cannot be closed during the
        // two-second wait before logout.
        okayButton.interactable = false;
    }

    IEnumerator DisplaySuccessTextAndLogoutAfterDelay()
    {
        DisplaySuccessState();
        
        yield return new WaitForSeconds(2f);

        GoToLoginScene();
        // Unity defers Destroy to the end of the frame, so HideSettingsMenu on the next line still
        // runs after CloseModal.
        CloseModal();
        SettingsManager.instance.HideSettingsMenu();
    }

    void OnCancelClicked()
    {
        CloseModal();
    }

    void CloseModal()
    {
        Destroy(this.gameObject);
    }

    void OnOkayClicked()
    {
        CloseModal();
    }

    /// <summary>
    /// User would like to exit the game, AKA this should quit to the
    /// login screen.
    /// </summary>
    public void GoToLoginScene()
    {
        // -1 marks a size that is not stored. Both values are read before DeleteAll and written
        // back only when both exist: a stored 1280 by 720 survives the wipe, while a width stored
        // on its own is lost.
        int storedWindowWidth = PlayerPrefs.GetInt("Windowed_size_width", -1);
        int storedWindowHeight = PlayerPrefs.GetInt("Windowed_size_height", -1);

        //log out
        PlayerPrefs.DeleteAll();

        if(storedWindowHeight != -1 && storedWindowWidth != -1)
        {
            PlayerPrefs.SetInt("Windowed_size_width", storedWindowWidth);
            PlayerPrefs.SetInt("Windowed_size_height", storedWindowHeight);
        }

        
        Advent.Core.AccessControl.Logout();
		SceneNavigator.GoToScene("LoginScreen", SceneTransitionType.CutToInstant);

	}
}
