/*
 * Shows one day's scavenger-hunt comic full screen. It loads the comic texture through
 * Addressables by key and cross-fades when a comic is already on screen. It opens only on the
 * OPEN_SCAVENGER_HUNT_COMIC event with an int day, or through Next and Back. Each of these calls
 * OpenComic, which sets currentDay, shows or hides the arrows and starts the load coroutine.
 * texHandle holds the texture on display, and oldHandle holds the previous one until its fade-out
 * ends. The modal is hidden through its CanvasGroup rather than deactivated, so the object stays
 * active to run the coroutine.
 */
using System.Collections;
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using static Advent.Core.DateModelConfig;

public class ScavengerHuntComicModal : MonoBehaviour
{
    [SerializeField]
    private string keyPrefix = "Comics";
    [SerializeField]
    private RawImage comicImage;
    [SerializeField]
    private Button nextButton;
    [SerializeField]
    private Button backButton;
    public Button closeButton;
    [SerializeField]
    private float fadeDuration = 0.2f;
    
    /// <summary>
    /// A default handle is invalid until the first load, and the IsValid checks below rely on that
    /// to tell a first open from a page change.
    /// </summary>
    private AsyncOperationHandle<Texture2D> texHandle = new AsyncOperationHandle<Texture2D>();
    /// <summary>
    /// Holds the texture being faded out, so it is not released while it is still on screen.
    /// </summary>
    private AsyncOperationHandle<Texture2D> oldHandle = new AsyncOperationHandle<Texture2D>();
    private CanvasGroup canvasGroup;
    /// <summary>
    /// A separate CanvasGroup on the image lets the transition fade only the comic, not the
    /// buttons.
    /// </summary>
    private CanvasGroup imageCG;
    
    /// <summary>
    /// The payload must be a boxed int day number; OnOpenComic ignores any other payload.
    /// </summary>
    public static string OPEN_SCAVENGER_HUNT_COMIC = "ScavengerHuntOpenComic";

    private int currentDay;

    private ScavengerHuntZoomableComic zoomableComicController;

    private void Awake()
    {
        nextButton.onClick.AddListener(Next);
        backButton.onClick.AddListener(Back);
        
        EventManager.instance.AddEventListener(OPEN_SCAVENGER_HUNT_COMIC, OnOpenComic);

        canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        imageCG = comicImage.gameObject.GetOrAddComponent<CanvasGroup>();
        // Starts hidden and unclickable until a comic loads.
        toggleModal(false);

        // Optional component, so every use below checks it first.
        zoomableComicController = GetComponent<ScavengerHuntZoomableComic>();
    }

    private void OpenComic(int day)
    {
        currentDay = day;
        // Back is hidden on day 1, and Next is hidden on today's calendar day. For example, with
        // CurrentCalendarDay 5, opening day 5 hides Next.
        backButton.gameObject.SetActive(day != 1);
        nextButton.gameObject.SetActive(day != DateModel.instance.CurrentCalendarDay);
        
        // The key is the prefix plus the day number, so day 3 with the default prefix loads
        // "Comics3".
        StartCoroutine(LoadComicImage(keyPrefix + day));
    }

    public IEnumerator LoadComicImage(string shareTextureRef)
    {
        // Keeps the current handle so it can be released once the fade to the new comic finishes.
        if (texHandle.IsValid())
        {
            oldHandle = texHandle;
        }
        
        texHandle = Addressables.LoadAssetAsync<Texture2D>(shareTextureRef);
        // Skips the yield when the load finished at once, for example when the asset is already
        // loaded.
        if (!texHandle.IsDone)
        {
            yield return texHandle;
        }
        switch (texHandle.Status)
        {
            case AsyncOperationStatus.Succeeded:
                toggleModal(true);

                // Do fade for transition
                if (!oldHandle.IsValid())
                {
                    // On a first open there is nothing to fade from, so the texture is set
                    // directly and the hunt list modal is asked to close.
                    comicImage.texture = texHandle.Result;
                    EventManager.instance.DispatchEvent(ScavengerHuntCanvas.CLOSE_SCAVENGER_HUNT_MODAL);
                }
                else
                {
                    // On a page change the old handle stays alive until TransitionComics releases
                    // it.
                    TransitionComics(texHandle.Result);
                }
                
                break;
            default:
                // On a failed load the handle is released, and the modal keeps whatever it showed
                // before.
                Addressables.Release(texHandle);
                break;
        }
    }

    private void TransitionComics(Texture2D newTexture)
    {
        nextButton.interactable = false;
        backButton.interactable = false;
        
        // The sequence fades out, swaps the texture and resets zoom while invisible, then fades in
        // and re-enables the buttons. Both buttons stay disabled so no second load starts
        // mid-fade. At the default 0.2 s this takes 0.4 s.
        var seq = DOTween.Sequence();
        
        seq.Append(imageCG.DOFade(0, fadeDuration));
        seq.AppendCallback(() =>
        {
            comicImage.texture = newTexture;
            if (zoomableComicController)
            {
                zoomableComicController.ZoomOut();
            }
        });
        seq.Append(imageCG.DOFade(1, fadeDuration));
        seq.AppendCallback(() =>
        {
            nextButton.interactable = true;
            backButton.interactable = true;

            // Released only after the fade-in, when the old texture is no longer drawn.
            Addressables.Release(oldHandle);
        });
    }
    
    public void Close()
    {
        toggleModal(false);
        // Releases both handles so the textures are freed when the modal is dismissed.
        if (texHandle.IsValid())
        {
            Addressables.Release(texHandle);
        }
        if(oldHandle.IsValid())
        {
            Addressables.Release(oldHandle);
        }
    }

    public void Next()
    {
        if (currentDay <= MAX_DAYS)
        {
            OpenComic(currentDay + 1);
        }
    }
    
    public void Back()
    {
        // Stops at day 1.
        if(currentDay > 1)
        {
            OpenComic(currentDay - 1);
        }
    }
    
    private void toggleModal(bool isOn)
    {
        // Hides the modal with alpha, and turns off raycasts and interaction so the invisible
        // modal does not catch clicks.
        canvasGroup.alpha = isOn ? 1 : 0;
        canvasGroup.blocksRaycasts = isOn;
        canvasGroup.interactable = isOn;
    }

    private void OnOpenComic(object e)
    {
        if (e is not int day)
        {
            return;
        }

        // A newly opened comic starts zoomed out.
        if (zoomableComicController)
        {
            zoomableComicController.ZoomOut();
        }
        
        OpenComic(day);
    }
    
    private void OnDestroy()
    {
        // Unregisters so the event manager drops this handler once the object is destroyed.
        EventManager.instance.RemoveEventListener(OPEN_SCAVENGER_HUNT_COMIC, OnOpenComic);
    }
}
