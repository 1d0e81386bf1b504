/*
 * Controls the login screens by choosing device variants of pages, tracking the current page, and
 * passing login events from the shared event manager to those pages. PlayOpenLoginAnimation
 * reveals the sign-on page and the settings and help buttons. Later switches go through ShowPage,
 * which hides the previous page first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Advent.Core;
using DG.Tweening;

public class LoginUIManager_smashups : MonoBehaviour
{
    [SerializeField] LoginManager loginManager;
    [Header("UI Elements")]
     [Header("Landing Page")]
    [SerializeField] RectTransform groundObjects;
    [SerializeField] Button continueButton;

    [Header("General Elements")]
    [SerializeField] CanvasGroup settingsButton;
    [SerializeField] CanvasGroup helpButton;

    [Header("Initial Page")]
    [SerializeField] LoginPage signOnPageDesktop;


    [Header("Register Page")]
    [SerializeField] LoginPage registerPageDesktop;
    [SerializeField] LoginPage registerPageMobile;

    [Header("Activation Page")]
    [SerializeField] LoginPage activationPageDesktop;

    [SerializeField] LoginPage havingTroublePage;
    
    [Header("Purgatory Page")]
    [SerializeField] GameObject loginPurgatoryPageDesktop;
    [SerializeField] GameObject loginPurgatoryPageMobile;

    [SerializeField] LoginUIErrorMessage purgatoryErrorDesktop;
    [SerializeField] LoginUIErrorMessage purgatoryErrorMobile;

    
    
    

    CanvasGroup continueButtonCG;
    CanvasGroup initalPageCG;
    RectTransform initalPage;
    RectTransform continueButtonRectTransform;
    LoginUIErrorMessage currentUIErrorMessage;

    //Page Management
    LoginPage signOnPage;
    LoginPage registerPage;
    LoginPage activationPage;

    /// <summary>
    /// Receives login errors and is hidden by the next ShowPage call; it is null until
    /// OpenLoginPage or ShowPage runs.
    /// </summary>
    LoginPage currentPage;

    



    void Awake()
    {
        // Each listener added here is removed with the same delegate in OnDestroy; a listener
        // added here but not removed there would leave the event manager calling a destroyed
        // object.
        EventManager.instance.AddEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, EnableStartButton);
        EventManager.instance.AddEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, OnLoginError);

        EventManager.instance.AddEventListener(LoginManager.LOGIN_STARTED_KEY, OnLoginStart);

        Setup();
    }

    void Setup()
    {
        signOnPage = signOnPageDesktop;
        // Only the register page has a mobile variant; sign-on and activation use the desktop page
        // on every device.
        registerPage = DeviceUtils.isMobileDevice() ? registerPageMobile : registerPageDesktop;
        activationPage = activationPageDesktop;
        


        initalPage = GeneralUtils.GetRectTransform(signOnPage);
        // The CanvasGroup is added if the sign-on page lacks one, so OpenLoginPage can later
        // switch its interactable and raycast flags.
        initalPageCG =  initalPage.gameObject.GetOrAddComponent<CanvasGroup>();
        
        
        // The settings and help buttons stay invisible and inactive until OpenLoginPage, which
        // sets both their interactable flag and their alpha back.
        settingsButton.interactable = false;
        settingsButton.alpha = 0f;
        
        helpButton.interactable = false;
        helpButton.alpha = 0f;

        signOnPageDesktop.Hide();
        registerPageDesktop.Hide();
        activationPageDesktop.Hide();
        havingTroublePage.Hide();
    }

    void EnableStartButton(object e)
    {
    }

    public void OnLoginStart(object e)
    {
        // Acts on the sign-on page whatever page is current, clearing its error and locking its
        // fields once a login has started.
        signOnPage.ClearError();
        signOnPage.ToggleFields(false);
 

    }
    public void OnLoginError(object e)
    {
        // The payload must be a LoginErrorMessageEvent or the cast throws, and currentPage must
        // already be set because the error is passed to it.
        LoginErrorMessageEvent _eve = (LoginErrorMessageEvent) e;
        
        currentPage.OnLoginError(_eve);
    }

    public void OnOpenPurgatory(object e)
    {
        SetBackgroundToFinishedState();
        OpenActivatePage();
    }

    void OpenPurgatory()
    {
        bool isMobile = DeviceUtils.isMobileDevice();
        // Only the purgatory variant for the current device stays active, and its matching error
        // message becomes the current one.
        loginPurgatoryPageDesktop.SetActive(!isMobile);
        loginPurgatoryPageMobile.SetActive(isMobile);

        currentUIErrorMessage = isMobile ? purgatoryErrorMobile : purgatoryErrorDesktop;
    }

    public void OpenInitialPage()
    {
        ShowPage(signOnPage);
        loginPurgatoryPageDesktop.SetActive(false);
        loginPurgatoryPageMobile.SetActive(false);
    }

    public void OpenRegisterPage()
    {
        ShowPage(registerPage);
    }

    public void OpenActivatePage()
    {
        ShowPage(activationPage);
    }

    public void ShowPage(LoginPage page)
    {
        // On the first call nothing is current, so only the new page is shown.
        if(currentPage != null)
        {
            currentPage.Hide();
        }

        page.Show();
        currentPage = page;
    }

    public void OpenHavingTroublePage()
    {
        ShowPage(havingTroublePage);
    }

    public void LogoutFromPurgatory()
    {
        AccessControl.Logout();
        OpenInitialPage();
    }

     private void SetBackgroundToFinishedState()
    { 
         StartWoodstockAnimation(); 
    }

    public void PlayOpenLoginAnimation()
    {
        Debug.Log("[Login UI Manager] Opening Standard Login");
        initalPageCG.gameObject.SetActive(true);
        continueButton.interactable = false;
        OpenLoginPage();
    }

    void OpenLoginPage()
    {
        initalPageCG.interactable =  true;
        initalPageCG.blocksRaycasts =  true;

        settingsButton.interactable = true;
        settingsButton.alpha = 1f;
        helpButton.interactable = true;
        helpButton.alpha = 1f;

        // Assigned directly instead of through ShowPage, so Show is not called on the sign-on page
        // here.
        currentPage = signOnPage;
    }

    void StartWoodstockAnimation()
    {
        
    }


    void OnDestroy()
    {
        
        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, EnableStartButton);
        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, OnLoginError);

        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_STARTED_KEY, OnLoginStart);
    }
}
