/*
 * Drives the login screen: reacts to login events from EventManager, plays DOTween intro
 * animations and switches between the sign-on, register, activation and help pages. Awake
 * registers four listeners, then Setup picks the device-specific register page, hides the pages
 * and makes the continue button invisible. The standard-flow event fades that button in, and
 * clicking it runs the intro sequence, which ends by opening the sign-on page. currentPage holds
 * the page that ShowPage last showed, or the sign-on page after the intro, and error events are
 * routed to it. The purgatory event skips the animations, snaps the background to its end state
 * and shows the activation page.
 */
using UnityEngine;
using DG.Tweening;
using Advent.Core;
using UnityEngine.UI;
using NativeShareNamespace;

public class LoginUIManager : MonoBehaviour
{
	[SerializeField] private LoginManager loginManager;	

	[Header("Animation Settings")]
	[SerializeField] private float continueButtonFadeInTime = 1f;
	[SerializeField] private float continueButtonFadeOutTime = 1f;
	[SerializeField] private float groundObjectsMoveTime = 2f;
	/// <summary>
	/// Target anchored y for the ground art, used both by the intro tween and by the instant end
	/// state.
	/// </summary>
	[SerializeField] private float groundObjectMovePosition = -860f;
	[SerializeField] private float cloudMoveTime = 3f;
	[SerializeField] private float cloudFadeInTime = 0.5f;
	/// <summary>
	/// Target anchored y for the clouds; the mobile value replaces it on mobile devices, both in
	/// the tween and in the instant end state.
	/// </summary>
	[SerializeField] private float cloudsMovePosition = 27f;
	[SerializeField] private float cloudsMovePositionMobile = 27f;
	[SerializeField] private float initialPageDelayTime = .75f;
	[SerializeField] private float initalPageFadeInTime = 1f;
	/// <summary>
	/// Fraction of the canvas width where the bird stops, e.g. 0.73 of a 1920-wide canvas gives an
	/// x of 1401.6.
	/// </summary>
	[SerializeField] private float woodstockFlightPositionPercent = 0.73f;
	[SerializeField] private float woodstockFlightDuration = 3f;

	[Header("UI Elements")]
	[Header("Landing Page")]
	[SerializeField] private RectTransform groundObjects;
	[SerializeField] private RectTransform clouds;
	[SerializeField] private CanvasGroup landingPageLogo;
	[SerializeField] private Button continueButton;

	[Header("General Elements")]
	[SerializeField] private CanvasGroup settingsButton;
	[SerializeField] private CanvasGroup helpButton;
	[SerializeField] private RectTransform initialPageLogo;
	[SerializeField] private RectTransform woodstock;

	[Header("Initial Page")]
	[SerializeField] private LoginPage signOnPageDesktop;

	[Header("Register Page")]
	[SerializeField] private LoginPage registerPageDesktop;
	[SerializeField] private LoginPage registerPageMobile;

	[Header("Activation Page")]
	[SerializeField] private LoginPage activationPageDesktop;
	[SerializeField] private LoginPage havingTroublePage;
	
	[Header("Purgatory Page")]
	[SerializeField] private GameObject loginPurgatoryPageDesktop;
	[SerializeField] private GameObject loginPurgatoryPageMobile;
	[SerializeField] private LoginUIErrorMessage purgatoryErrorDesktop;
	[SerializeField] private LoginUIErrorMessage purgatoryErrorMobile;
	
	private CanvasGroup continueButtonCG;
	
	private CanvasGroup initalPageCG;
	private CanvasGroup initalPageLogoCG;
	private RectTransform initalPage;

	private RectTransform continueButtonRectTransform;

	/// <summary>
	/// Assigned only by OpenPurgatory, to the error display that matches the active purgatory
	/// object.
	/// </summary>
	private LoginUIErrorMessage currentUIErrorMessage;

	// pages
	private LoginPage signOnPage;
	private LoginPage registerPage;
	private LoginPage activationPage;

	/// <summary>
	/// Stays null until ShowPage runs or the intro sequence finishes, so OnLoginError expects one
	/// of these to have happened first.
	/// </summary>
	private LoginPage currentPage;
	
	void Awake()
	{
		// OnDestroy removes these same four key and handler pairs.
		EventManager.instance.AddEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, new EventManager.eventDelegate(EnableStartButton));
		EventManager.instance.AddEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new EventManager.eventDelegate(OnLoginError));
		EventManager.instance.AddEventListener(LoginManager.LOGIN_STARTED_KEY, new EventManager.eventDelegate(OnLoginStart));
		EventManager.instance.AddEventListener(LoginManager.LOGIN_GO_TO_PURGATORY_KEY, new EventManager.eventDelegate(OnOpenPurgatory));

		Setup();
	}

	void Setup()
	{
		signOnPage = signOnPageDesktop;

		// Only the register page has a mobile variant; sign-on and activation use the desktop page
		// on every device.
		registerPage = DeviceUtils.isMobileDevice() ? registerPageMobile : registerPageDesktop;
		activationPage = activationPageDesktop;

		continueButtonRectTransform = GeneralUtils.GetRectTransform(continueButton);
		continueButton.onClick.AddListener(PlayOpenLoginAnimation);
		continueButton.interactable = false;
		// The button starts invisible and disabled; EnableStartButton fades it in.
		continueButtonCG = continueButton.gameObject.GetOrAddComponent<CanvasGroup>();
		continueButtonCG.alpha = 0f;		

		initalPage = GeneralUtils.GetRectTransform(signOnPage);
		initalPageCG = initalPage.gameObject.GetOrAddComponent<CanvasGroup>();
		initalPageLogoCG = initialPageLogo.gameObject.GetOrAddComponent<CanvasGroup>();
		initalPageLogoCG.alpha = 0f;
		initalPageLogoCG.gameObject.SetActive(false);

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
		Sequence sequence = DOTween.Sequence();		
		// From() makes the tween start 10 units below the current y and rise to it, e.g. a button
		// at y 50 slides from 40 to 50 while fading in.
		sequence.Append(
			DOTweenModuleUI.DOAnchorPosY(continueButtonRectTransform, continueButtonRectTransform.anchoredPosition.y - 10f, continueButtonFadeInTime)
				.From()
		);
		sequence.Join(DOTweenModuleUI.DOFade(continueButtonCG, 1f, continueButtonFadeInTime));
		// The callback runs after the joined slide and fade finish, so the button is enabled only
		// once it is fully shown.
		sequence.AppendCallback(() => {
			continueButton.interactable = true;
		});
	}

	public void OnLoginStart(object e)
	{
		signOnPage.ClearError();
		signOnPage.ToggleFields(false);
	} 

	public void OnLoginError(object e)
	{
		LoginErrorMessageEvent evt = (LoginErrorMessageEvent)e;
		currentPage.OnLoginError(evt);
	}

	public void OnOpenPurgatory(object e)
	{
		// Sets the intro's final values instantly instead of animating them, then shows the
		// activation page through ShowPage.
		SetBackgroundToFinishedState();
		OpenActivatePage();
	}
	
	void OpenPurgatory()
	{
		bool isMobile = DeviceUtils.isMobileDevice();
		woodstock.gameObject.SetActive(false);

		loginPurgatoryPageDesktop.SetActive(!isMobile);
		loginPurgatoryPageMobile.SetActive(isMobile);
		// The chosen error display matches whichever purgatory object was just activated.
		currentUIErrorMessage = isMobile ? purgatoryErrorMobile : purgatoryErrorDesktop;
	}

	public void OpenInitialPage()
	{
		ShowPage(signOnPage);
		loginPurgatoryPageDesktop.SetActive(false);
		loginPurgatoryPageMobile.SetActive(false);
		woodstock.gameObject.SetActive(true);
	}

	public void OpenRegisterPage()
	{
		ShowPage(registerPage);
		woodstock.gameObject.SetActive(true);
	}

	public void OpenActivatePage()
	{
		ShowPage(activationPage);
	}

	public void ShowPage(LoginPage page)
	{
		// On the first call there is no previous page, so the new page is only shown.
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
		// OpenInitialPage also hides both purgatory objects and shows the bird again.
		AccessControl.Logout();
		OpenInitialPage();
	}

	void SetBackgroundToFinishedState()
	{
		// Applies the same end values that PlayOpenLoginAnimation and OpenLoginPage tween toward.
		continueButtonCG.alpha = 0f;
		landingPageLogo.alpha = 0f;
		
		initalPageLogoCG.gameObject.SetActive(true);
		initalPageLogoCG.alpha = 1f;

		helpButton.interactable = true;
		helpButton.alpha = 1f;

		settingsButton.interactable = true;
		settingsButton.alpha = 1f;

		continueButton.interactable = false;

		groundObjects.anchoredPosition = new Vector2(groundObjects.anchoredPosition.x, groundObjectMovePosition);
		float cloudPosition = DeviceUtils.isMobileDevice() ? cloudsMovePositionMobile : cloudsMovePosition;
		clouds.anchoredPosition = new Vector2(clouds.anchoredPosition.x, cloudPosition);	

		// The bird still flies in; StartWoodstockAnimation returns early if it already sits at its
		// destination.
		StartWoodstockAnimation();	
	}

	public void PlayOpenLoginAnimation()
	{
		Debug.Log("[Login UI Manager] Opening Standard Login");

		initalPage.gameObject.SetActive(true);
		initalPageLogoCG.gameObject.SetActive(true);		
		// Disabled at once so that a second click cannot start the sequence again.
		continueButton.interactable = false;

		float cloudPosition = DeviceUtils.isMobileDevice() ? cloudsMovePositionMobile : cloudsMovePosition;

		Sequence sequence = DOTween.Sequence();
		// With the default durations the fades run from 0 to 1 s, then the ground (2 s) and clouds
		// (3 s) move together, so the clouds finish last at 4 s.
		sequence.Append(DOTweenModuleUI.DOFade(continueButtonCG, 0f, continueButtonFadeOutTime));
		sequence.Join(DOTweenModuleUI.DOFade(landingPageLogo, 0f, continueButtonFadeOutTime));
		sequence.Append(DOTweenModuleUI.DOAnchorPosY(groundObjects, groundObjectMovePosition, groundObjectsMoveTime).SetEase(Ease.InCubic));
		sequence.Join(DOTweenModuleUI.DOAnchorPosY(clouds, cloudPosition, cloudMoveTime).SetEase(Ease.InOutCubic));
		// InsertCallback uses an absolute time of 3.5 s on the sequence, so with the defaults the
		// bird starts while the clouds are still moving; changing the durations shifts the bird
		// relative to the rest of the sequence.
		sequence.InsertCallback(3.5f, () => { 
			StartWoodstockAnimation();
		});
		// Appended after the cloud move, which is 4 s in with the defaults.
		sequence.AppendCallback(() => {
			OpenLoginPage();
		});
	}

	void OpenLoginPage()
	{
		// The inputs are enabled before the fade, but the page only takes clicks once the final
		// callback sets interactable and blocksRaycasts.
		signOnPage.ToggleFields(true);

		Sequence sequence = DOTween.Sequence();
		// With the defaults: a 0.75 s wait, then the logo, page, settings and help buttons each
		// rise 10 units and fade in together over 1 s.
		sequence.AppendInterval(initialPageDelayTime);
		sequence.Append(DOTweenModuleUI.DOAnchorPosY(initialPageLogo, initialPageLogo.anchoredPosition.y - 10f, initalPageFadeInTime).From());
		sequence.Join(DOTweenModuleUI.DOFade(initalPageLogoCG, 1f, initalPageFadeInTime));
		sequence.Join(DOTweenModuleUI.DOAnchorPosY(initalPage, initalPage.anchoredPosition.y - 10f, initalPageFadeInTime).From());
		sequence.Join(DOTweenModuleUI.DOFade(initalPageCG, 1f, initalPageFadeInTime));		
		sequence.Join(DOTweenModuleUI.DOAnchorPosY(GeneralUtils.GetRectTransform(settingsButton), GeneralUtils.GetRectTransform(settingsButton).anchoredPosition.y - 10f, initalPageFadeInTime).From());
		sequence.Join(DOTweenModuleUI.DOFade(settingsButton, 1f, initalPageFadeInTime));
		sequence.Join(DOTweenModuleUI.DOAnchorPosY(GeneralUtils.GetRectTransform(helpButton), GeneralUtils.GetRectTransform(helpButton).anchoredPosition.y - 10f, initalPageFadeInTime).From());
		sequence.Join(DOTweenModuleUI.DOFade(helpButton, 1f, initalPageFadeInTime));
		sequence.AppendCallback(() => {

			initalPageCG.interactable = true;
			initalPageCG.blocksRaycasts = true;

			settingsButton.interactable = true;
			helpButton.interactable = true;

			// Set directly rather than through ShowPage, so Show is not called on the sign-on page
			// here.
			currentPage = signOnPage;
		});
	}

	void StartWoodstockAnimation()
	{
		// The destination scales with the canvas width, e.g. a 1920 width at 0.73 gives 1401.6.
		float width = GeneralUtils.GetRectTransform(woodstock.GetComponentInParent<Canvas>()).rect.width;
		float flightDestination = width * woodstockFlightPositionPercent;

		// This exact float match only holds once a flight has fully finished; a call made during a
		// flight restarts the bird from x equal to the width.
		if(woodstock.anchoredPosition.x == flightDestination)
        {
			return;
        }

		woodstock.anchoredPosition = new Vector2(width, woodstock.anchoredPosition.y);			
		woodstock.DOAnchorPosX(flightDestination, woodstockFlightDuration).SetEase(Ease.OutCubic);
	}

	void OnDestroy()
	{
		EventManager.instance.RemoveEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, new EventManager.eventDelegate(EnableStartButton));
		EventManager.instance.RemoveEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, new EventManager.eventDelegate(OnLoginError));
		EventManager.instance.RemoveEventListener(LoginManager.LOGIN_STARTED_KEY, new EventManager.eventDelegate(OnLoginStart));
		EventManager.instance.RemoveEventListener(LoginManager.LOGIN_GO_TO_PURGATORY_KEY, new EventManager.eventDelegate(OnOpenPurgatory));
	}
}
