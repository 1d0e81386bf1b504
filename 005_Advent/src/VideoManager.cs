/*
 * Loads the first clip and the poster through Addressables, and fades out the loading canvas only
 * after both have arrived. Before that, it scales the video quad, the player canvases and the
 * poster to the screen's world aspect against 16:9. The poster hides itself once playback passes
 * frame 0, and reaching the loop point swaps to the post-video canvas. Public click handlers drive
 * play/pause, mute, captions, skip and replay, always updating the mobile and desktop button
 * sprites and both SRT subtitle players together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.AddressableAssets;

using Advent.Core;
using DG.Tweening;

using SubtitltesTool;

using UnityEngine.ResourceManagement.AsyncOperations;

public class VideoManager : MonoBehaviour
{
    //Put all scene's Video Clips and Poster in these
    public AssetReference[] videoClipRefs;
    public AssetReference posterSprite;

    public VideoPlayer vp;

    /// <summary>
    /// These two flags join the two async loads: whichever callback runs second sees both set and
    /// starts the fade.
    /// </summary>
    private bool posterAsyncLoaded = false;
    private bool videoAsyncLoaded = false;

    public GameObject quadVideoPlayer;
    public SpriteRenderer PosterSpriteRenderer;

    public GameObject posterImage;

    Material m_Material;
    Color m_Color;

    /// <summary>
    /// This stops Update from hiding the poster again on every frame once the video has moved on.
    /// </summary>
    private bool posterGone = false;

    [Range(0.1f, 1f)]
    public float fadeSpeed = 1f;

    [Header("UI Canvases")]
    public Canvas LoadingCanvas;
    public CanvasGroup LoadingCanvasGroup;

    public Canvas preVideoCanvas;

    public GameObject videoPlayerParent;

    public Canvas videoPlayerCanvasMobile;
    public Canvas videoPlayerCanvasDesktop;

    public Canvas postVideoCanvas;

    public GameObject GlobalUIParent;
    public CanvasGroup GlobalUIDesktopCanvasGroup;
    public CanvasGroup MobileUIDesktopCanvasGroup;

    [Header("UI Buttons and Sprites")]
    public Image MobilePlayPauseButton;
    public Image DesktopPlayPauseButton;
    public Sprite PlaySprite;
    public Sprite PauseSprite;

    public Image MobileMuteButton;
    public Image DesktopMuteButton;
    public Sprite MuteSprite;
    public Sprite UnmuteSprite;

    public Image MobileCCButton;
    public Image DesktopCCButton;
    public Sprite CCEnableSprite;
    public Sprite CCDisableSprite;

    public GameObject MobileCaptionContainer;
    public GameObject DesktopCaptionContainer;

    [Header("Subtitles")]
    public SRTSubtitlePlayer DesktopSRTPlayer;
    public SRTSubtitlePlayer MobileSRTPlayer;

    /// <summary>
    /// These handles are kept so their Completed callbacks can be attached after the loads start.
    /// </summary>
    AsyncOperationHandle<VideoClip> PrepareVideo;
    AsyncOperationHandle<Sprite> PosterImageAsync;

    private void Start()
    {
        // Background music fades out over 1 s while the video scene is open; FadeMusicPlayerBack
        // restores it.
        Advent.Core.MusicPlayer.FadeOutMusicPlayerVolume(1);

        //scale the size of the player quad
        scaleVideoQuadPlayer();
        //scale the player's canvases
        scaleVideoPlayerCanvas();
        scalePoster();

        // Only element 0 is loaded, so videoClipRefs needs at least one entry.
        PrepareVideo = videoClipRefs[0].LoadAssetAsync<VideoClip>();
        PrepareVideo.Completed += VideoReady;

        PosterImageAsync = posterSprite.LoadAssetAsync<Sprite>();
        PosterImageAsync.Completed += PosterReady;
    }

    private void Update()
    {
        // The poster covers the quad until a real frame has been shown, which avoids a blank or
        // stale texture.
        if (!posterGone && vp.frame >= 1)
        {
            posterImage.SetActive(false);
            posterGone = true;
        }       
    }

    void PosterReady(AsyncOperationHandle<Sprite> obj)
    {
        PosterSpriteRenderer.sprite = obj.Result;
        posterAsyncLoaded = true;

        if (posterAsyncLoaded && videoAsyncLoaded)
            FadeOutLoadingPanel();
    }

    void VideoReady(AsyncOperationHandle<VideoClip> obj)
    {
        vp.clip = obj.Result;
        // The end of the clip routes to EndReached, which pauses it and shows the post-video
        // canvas.
        vp.loopPointReached += EndReached;

        //fixed a bug that needs to seek the first frame
        vp.frame = 0;
       
        videoAsyncLoaded = true;

        if(posterAsyncLoaded && videoAsyncLoaded)
            FadeOutLoadingPanel();
    }

    void FadeOutLoadingPanel()
    {
        Sequence sequence = DOTween.Sequence();

        // This fades the loading group's alpha to 0 over 1 s at a linear rate, then deactivates
        // the canvas so it no longer blocks input.
        sequence.SetAutoKill(true).SetEase(Ease.Linear).Append(LoadingCanvasGroup.DOFade(0f, 1f)).AppendCallback(LoadingCanvasInactive);
    }

    void VideoPrepared(VideoPlayer vp)
    {
        vp.Play();
    }

    void LoadingCanvasInactive()
    {
        LoadingCanvas.gameObject.SetActive(false);
    }

    public void PlayVideo(int index)
    {
        quadVideoPlayer.SetActive(true);
        // The quad's render texture is released before replay, so the previous run's last frame is
        // dropped.
        vp.targetTexture.Release();
        //VideoPlayer component doesnt seem to assign the 0 frame before play so we just manually assign it here 
        vp.frame = 0;

        preVideoCanvas.gameObject.SetActive(false);
        videoPlayerParent.gameObject.SetActive(true);//needs to be set true before Play is called, otherwise video Prepare does not work on Mobile
        postVideoCanvas.gameObject.SetActive(false);

        GlobalUIParent.SetActive(true);

        // An unprepared player plays from the prepareCompleted callback (VideoPrepared); a
        // prepared one plays at once.
        if(!vp.isPrepared)
        {
            vp.Prepare();
            vp.prepareCompleted += VideoPrepared;
        }
        else
        {
            vp.Play();
        }  

        // Subtitles restart from 0 only when captions are shown, matching the frame reset above.
        if (DesktopCaptionContainer.activeSelf || MobileCaptionContainer.activeSelf)
        {
            DesktopSRTPlayer.Play(0);
            MobileSRTPlayer.Play(0);
        }
    }

    
    void scaleVideoQuadPlayer()
    {
        var height = ScreenSize.GetScreenToWorldHeight;
        var width = ScreenSize.GetScreenToWorldWidth;
        //video player is using 1280:720. reference for 16:9 aspect ratio
        float targetAspect = 1.7777778f;

       

        // For example, world 20 x 9 gives 2.22, which is wider than 16:9, so the quad becomes 16 x
        // 9; world 12 x 9 gives 1.33, so it becomes 12 x 6.75.
        var windowAspect = width / height; 

        //if aspect ratio is wider than target, that means wider than 16:9
        if (windowAspect > targetAspect)
        {
            //equals the width of a 16:9 aspect ratio screen, or 1.7777778f times height
            quadVideoPlayer.transform.localScale = new Vector3(height * 1.7777778f, height, 1);
        }
        // if aspect ratio is thinner than target, burst it out by width
        else
        {
            //we know width is the larger so we just multiply it with 0.5625f (inverse of 16:9) thats how unity scale works
            quadVideoPlayer.transform.localScale = new Vector3(width, width * 0.5625f, 1);
        }
    }

    void scaleVideoPlayerCanvas()
    {
        var height = ScreenSize.GetScreenToWorldHeight;
        var width  = ScreenSize.GetScreenToWorldWidth;
        float targetAspect = 1.7777778f; //16:9

        
        var windowAspect = width / height;


        // Canvases stay at scale 1 on 16:9 or wider; a 4:3 screen gives 1.333 / 1.778 = 0.75.
        if(windowAspect >= targetAspect)
        {
            videoPlayerCanvasMobile.transform.localScale = new Vector3(1, 1, 1);
            videoPlayerCanvasDesktop.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {            
            var scaleRatio = windowAspect / targetAspect;
            videoPlayerCanvasMobile.transform.localScale = new Vector3(scaleRatio, scaleRatio, 1);
            videoPlayerCanvasDesktop.transform.localScale = new Vector3(scaleRatio, scaleRatio, 1);

        }
    }

    void scalePoster()
    {
        var height = ScreenSize.GetScreenToWorldHeight;
        var width = ScreenSize.GetScreenToWorldWidth;
        float targetAspect = 1.7777778f; //16:9

        var windowAspect = width / height;

        if (windowAspect >= targetAspect)
        {
            // 100 is the poster's base scale at 16:9 or wider; a 4:3 screen gives 75.
            posterImage.transform.localScale = new Vector3(100, 100, 1);
        }
        else
        {
            var scaleRatio = windowAspect / targetAspect;
            posterImage.transform.localScale = new Vector3(scaleRatio * 100, scaleRatio * 100, 1);
        }
    }

    /// <summary>
    /// The video parent is hidden and the UI groups are forced fully opaque, so the post-video
    /// controls are visible.
    /// </summary>
    void EndReached(VideoPlayer vp)
    {
        vp.Pause();
        preVideoCanvas.gameObject.SetActive(false);
        videoPlayerParent.gameObject.SetActive(false);
        postVideoCanvas.gameObject.SetActive(true);

        GlobalUIParent.SetActive(true);
        GlobalUIDesktopCanvasGroup.alpha = 1;
        MobileUIDesktopCanvasGroup.alpha = 1;
    }

    #region click events
    public void SkipToEnd()
    {
        quadVideoPlayer.SetActive(true);
        posterImage.SetActive(false);
        posterGone = true;

        //go to end of video and play, faster than setting time to total length and playing
        vp.frame = (long)vp.frameCount - (long)vp.frameRate;
        vp.Play();

        preVideoCanvas.gameObject.SetActive(false);
        videoPlayerParent.gameObject.SetActive(false);
        postVideoCanvas.gameObject.SetActive(true);

        GlobalUIParent.SetActive(true);
        GlobalUIDesktopCanvasGroup.alpha = 1;
        MobileUIDesktopCanvasGroup.alpha = 1;
    }

    public void PlayPause()
    {
        // A player that is neither playing nor paused, such as one not yet started, is left
        // untouched.
        if (vp.isPlaying)
        {
            vp.Pause();
            MobilePlayPauseButton.sprite = PlaySprite;
            DesktopPlayPauseButton.sprite = PlaySprite;

            if(DesktopCaptionContainer.activeSelf || MobileCaptionContainer.activeSelf)
            {
                DesktopSRTPlayer.Pause();
                MobileSRTPlayer.Pause();
            }
        }
        else if (vp.isPaused)
        {
            vp.Play();
            MobilePlayPauseButton.sprite = PauseSprite;
            DesktopPlayPauseButton.sprite = PauseSprite;

            if (DesktopCaptionContainer.activeSelf || MobileCaptionContainer.activeSelf)
            {
                DesktopSRTPlayer.Continue();
                MobileSRTPlayer.Continue();
            }
        }
    }

    public void MuteVideo()
    {
        // Only audio track 0 is toggled, and the sprite swaps to show the opposite state.
        if(vp.GetDirectAudioMute(0) == false)
        {
            vp.SetDirectAudioMute(0, true);
            MobileMuteButton.sprite = UnmuteSprite;
            DesktopMuteButton.sprite = UnmuteSprite;
        }
        else
        {
            vp.SetDirectAudioMute(0, false);
            MobileMuteButton.sprite = MuteSprite;
            DesktopMuteButton.sprite = MuteSprite;
        }
    }

    public void CaptionToggle()
    {
        // Captions count as on if either container is active, and both containers are always set
        // together.
        if(DesktopCaptionContainer.activeSelf || MobileCaptionContainer.activeSelf)
        {
            DesktopCaptionContainer.SetActive(false);
            MobileCaptionContainer.SetActive(false);
            MobileCCButton.sprite = CCDisableSprite;
            DesktopCCButton.sprite = CCDisableSprite;

            DesktopSRTPlayer.Pause();
            MobileSRTPlayer.Pause();
        }
        else
        {
            DesktopCaptionContainer.SetActive(true);
            MobileCaptionContainer.SetActive(true);
            MobileCCButton.sprite = CCEnableSprite;
            DesktopCCButton.sprite = CCEnableSprite;

            // Turning captions on resumes the subtitles at the video's current time in seconds,
            // not from 0.
            DesktopSRTPlayer.Play((float)vp.time);
            MobileSRTPlayer.Play((float)vp.time);
        }
    }

    public void PlayVideoAgain()
    {
        // PlayVideo does not use its index to pick a clip; this restarts the already loaded clip
        // from frame 0.
        PlayVideo(0);
    }

    public void FadeMusicPlayerBack()
    {
        // This is the counterpart to the fade-out in Start, and it also takes 1 s.
        Advent.Core.MusicPlayer.FadeInMusicPlayerVolume(1);
    }
    #endregion
}
