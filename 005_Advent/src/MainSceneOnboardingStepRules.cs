/*
 * Runs the main-scene onboarding. PrepareOnboarding locks the menu and interaction manager, resets
 * the navigation flags and records the camera's start position. On a first run it also hides the
 * close buttons and waits for loading to finish before animating the title and intro panel.
 * ApplySpecialStepRule reacts to step numbers: steps 1 and 2 wait for the player to drag the
 * camera far enough, step 3 enables the scrolling camera, and steps 16 to 18 scroll to the bauble
 * or homebase and pin a UI image over it. CloseOnboarding gives back the menu and interaction.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;
using TMPro;

public class MainSceneOnboardingStepRules : StepRules
{
    [Header("General")]
    [SerializeField] OnboardingManager manager;
    [SerializeField] InteractionManager interactionManager;
    [SerializeField] ScrollingSceneCamera scrollingCamera;
    [SerializeField] List<GameObject> closeButtons;
    
    [Header("Menu")]
    [SerializeField] ExpandUI expandUI;
    [SerializeField] CanvasGroup menuCG;

    [Header("First Run Screen")]
    [SerializeField] float logoWaitTime = 3f;
    [SerializeField] float logoMoveTime = 2f;
    [SerializeField] RectTransform titleBanner;
    [SerializeField] CanvasGroup introPanel;
    [SerializeField] float introPanelFadeDelayTime = 0.0f;
    [SerializeField] float introPanelFadeTime = 1f;
    
    [Header("Navigation Step")]
    [SerializeField] float requiredDistance = 3f;
    [SerializeField] float cameraMoveSpeed = 200f;
    private Camera playerCamera;
    /// <summary>
    /// Set only in PrepareOnboarding, so steps 1 and 2 both measure from where the camera was when
    /// onboarding began, not from where each step began.
    /// </summary>
    private Vector3 startPosition;

    //Navigation Step
    bool cameraMovementComplete = false;
    /// <summary>
    /// Set by a press seen during a movement step, so a release only counts when its press was also
    /// seen.
    /// </summary>
    private bool isMouseDown = false;
    private bool isMovementStep = false;

    [Header("Menu Step")]
    [SerializeField] RectTransform menuButton;

    [Header("Bauble Step")]
    [SerializeField] Vector3 cameraPosition;
    [SerializeField] Transform pointToBauble;
    [SerializeField] RectTransform baubleImage_mobile;
    [SerializeField] RectTransform baubleImage_desktop;
    [SerializeField] OnboardingPanel baubleStepPanel_mobile;
    [SerializeField] OnboardingPanel baubleStepPanel_desktop;
    [SerializeField] WorldToScreenUI2D worldToScreenUI2D;

    [Header("Homebase Step")]
    [SerializeField] Vector3 homebaseCameraPosition;
    [SerializeField] Transform pointToHomebase;
    [SerializeField] RectTransform homebaseOrnament;
    [SerializeField] OnboardingPanel homebaseStepPanel;
    [SerializeField] Button panelButton;

    public override void ApplySpecialStepRule(int stepNumber)
    {
        switch (stepNumber)
        {
            case 1: //Navigation Sequence - Part 1
            case 2: //Navigation Sequence - Part 2
                isMovementStep = true;
                cameraMovementComplete = false;
                // The method is found by its name string, so renaming CheckCameraMovement also
                // needs this string and the CancelInvoke one changed. Polling every 0.1 s sets
                // cameraMovementComplete once the camera is requiredDistance from startPosition.
                InvokeRepeating("CheckCameraMovement", 0.1f, 0.1f);
                break;
            case 3: //Make the camera interactive
                scrollingCamera.enabled = true;
                Debug.Log("Enabled Scrolling Camera");
                break;             
            case 16: //Menu Step Start
            case 17: //Bauble Step Start
                // Step 16 falls through, so steps 16 and 17 run the same bauble setup.
                bool isMobileDevice = DeviceUtils.isMobileDevice();
                RectTransform activeImage = isMobileDevice ? baubleImage_mobile : baubleImage_desktop;
                OnboardingPanel activePanel = isMobileDevice ? baubleStepPanel_mobile : baubleStepPanel_desktop;
                activePanel.gameObject.GetOrAddComponent<CanvasGroup>().alpha = 0f;
            

                // Copies the sprite of the first SpriteRenderer on the bauble object or its
                // children, so the pinned UI image shows the same picture.
                activeImage.gameObject.GetComponent<Image>().sprite = pointToBauble.gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
                worldToScreenUI2D.SetTarget(pointToBauble);
                worldToScreenUI2D.SetUIElement(activeImage);
                worldToScreenUI2D.enabled = true;
                // Time grows with distance: 300 units at speed 200 gives 1.5 s, while 100 units
                // gives 0.5 s and is raised to the 0.75 s floor.
                float time = Vector3.Distance(scrollingCamera.transform.position, cameraPosition) / cameraMoveSpeed;
                time = Mathf.Max(time, 0.75f ); //Give it atleast that much time;
                Sequence seq = DOTween.Sequence();
                // The callback starts the scroll and the interval waits the same time, so
                // AdjustPosition runs with the camera at cameraPosition.
                seq.AppendCallback(() => { scrollingCamera.ScrollTo(cameraPosition, time); });
                seq.AppendInterval(time);
                seq.AppendCallback(() => { activePanel.AdjustPosition(); });

                break;
            case 18: //Homebase Step Start
                
                homebaseStepPanel.gameObject.GetOrAddComponent<CanvasGroup>().alpha = 0f;
                worldToScreenUI2D.SetTarget(pointToHomebase);
                worldToScreenUI2D.SetUIElement(homebaseOrnament);
                // There is no minimum here, so if the camera already sits at the target the time
                // is 0 and AdjustPosition follows at once.
                float hbTime = Vector3.Distance(scrollingCamera.transform.position, homebaseCameraPosition) / cameraMoveSpeed;
                Sequence seq2 = DOTween.Sequence();
                seq2.AppendCallback(() => { scrollingCamera.ScrollTo(homebaseCameraPosition, hbTime); });
                seq2.AppendInterval(hbTime);
                seq2.AppendCallback(() => { homebaseStepPanel.AdjustPosition(); });


                // On a first run, both the panel button and the ornament continue to the Homebase
                // scene through the manager. On later runs the panel button is relabelled and
                // closes onboarding here, while the ornament still goes to the homebase.
                if(manager.IsFirstRun)
                {
                    panelButton.onClick.AddListener(() => {manager.ContinueOnDifferentScene("Homebase");});
                    homebaseOrnament.gameObject.GetOrAddComponent<Button>().onClick.AddListener(() => {manager.ContinueOnDifferentScene("Homebase");});
                }
                else
                {
                    panelButton.onClick.AddListener(OnMainSceneClose);
                    panelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Get Started";
                    homebaseOrnament.gameObject.GetOrAddComponent<Button>().onClick.AddListener(() => {SceneNavigator.GoToHomebase();});
                }
                break;
            default:
                break;
        }
    }

    public override void CloseOnboarding() 
    {
        menuCG.interactable = true;
        menuCG.blocksRaycasts = true;
        interactionManager.enabled = true;

        expandUI.forceExpandUI(true);
    }

    public override void PrepareOnboarding()
    {      
        expandUI.forceExpandUI(false); ///Force Close Menu;

        menuCG.interactable = false;
        menuCG.blocksRaycasts = false;

        interactionManager.enabled = false;

        introPanel.alpha = 0f;
        introPanel.interactable = false;       

        cameraMovementComplete = false;
        isMovementStep = false;
        isMouseDown = false;

        if(manager.IsFirstRun)
        {
            ToggleCloseButtons(false);
            // OnLoadingComplete removes this listener again, so the title animation starts once
            // per prepare.
            EventManager.instance.AddEventListener("onLoadingComplete", OnLoadingComplete);
        }
        else
        {
            ToggleCloseButtons(true);
        }

        if (playerCamera == null)
        {
            playerCamera = Camera.main;
        }
        startPosition = playerCamera.transform.position;

    }

    void Update()
    {
        if(isMovementStep) ///Checks Navigation Mouse Drag
        {
            if (Input.GetMouseButtonDown(0))
            {
                isMouseDown = true;
            }

            // Completion needs a press and a release while this flag is true, with enough camera
            // movement by release time; an earlier release only clears isMouseDown and waits for
            // another drag.
            if (isMouseDown && Input.GetMouseButtonUp(0))
            {                
                isMouseDown = false;
                if(cameraMovementComplete)
                {
                    isMovementStep = false;
                    CompleteStep();
                }            
            }
        }
    }

    private void OnLoadingComplete(object e)
    {
        EventManager.instance.RemoveEventListener("onLoadingComplete", OnLoadingComplete);

        StartCoroutine(StartFirstRunDelay());
    }

    IEnumerator StartFirstRunDelay()
    {
        yield return new WaitForSeconds(logoWaitTime);

        Sequence seq1 = DOTween.Sequence();
        seq1.Append(titleBanner.DOAnchorPosY(-50f, logoMoveTime).SetEase(Ease.InOutSine));
        // Inserted at an absolute time, so the fade runs alongside the banner move. With the
        // defaults, the fade spans 0 to 1 s, the banner takes 2 s, and the panel becomes
        // interactable after both finish: 5 s after loading, counting the 3 s wait.
        seq1.Insert(introPanelFadeDelayTime, introPanel.DOFade(1, introPanelFadeTime));
        seq1.AppendCallback(() => { introPanel.interactable = true; });
    }

    private void CheckCameraMovement()
    {
        float distanceMoved = Vector3.Distance(startPosition, playerCamera.transform.position);

        if (distanceMoved >= requiredDistance)
        {
            // Polling stops at the threshold, and the flag stays true until ApplySpecialStepRule
            // or PrepareOnboarding resets it.
            CancelInvoke("CheckCameraMovement");
            cameraMovementComplete = true;
        }
    }

    
    void OnMainSceneClose()
    {
        // The listener removes itself first, so it runs once for each time it is added.
        panelButton.onClick.RemoveListener(OnMainSceneClose);
        manager.CloseOnboarding();
    }


    void ToggleCloseButtons(bool active)
    {
        foreach(GameObject b in closeButtons)
        {
            b.SetActive(active);
        }
    }
}
