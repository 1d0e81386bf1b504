using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using TMPro;

/// <summary>
/// Drives an AVPro MediaPlayer for streamed video: picks the stored format, opens its URL without
/// autoplay and switches overlays on player events.
/// </summary>
public class AVProHelperCanvas : MonoBehaviour
{
    //Streaming
    public string defaultStreamingOption = "HLS";

    //Media Player
    public MediaPlayer _mediaPlayer;

    public GameObject helperCanvas;
    public RectTransform safeRect;

    //All Button UI
    public GameObject GlobalUI;

    //Preparing Video UI
    public GameObject PreparingVideo;
    //Video Loaded Scene, UI, Canvas
    public GameObject VideoLoaded;
    public GameObject VideoLoadedOverlay;

    //Subtitles Information
    public GameObject SubtitleObject;
    public GameObject SubtitleBG;
    public GameObject SubtitleText;

    //Requires the scene to have this game object inside of the prefab, don't ask me why
    public GameObject WindowsWebMButton;

    //Video URLs
    public string HLS_Link;
    public string MP4_Link;
    public string WebM_Link;
    public string SRT_SubPath;

    //Click To Start Fields
    public RectTransform ClickToStartPosGroup;
    public TextMeshProUGUI ClickToStartText;
    public GameObject ClickToStartGlow;
    public Image ClickToStartGlowImage;

    //to change background color
    public Camera mainCamera;

    //Check Marks
    public Text HLS_Check;
    public Text MP4_Check;
    public Text WebM_Check;

    //If subtitles is enabled
    bool subtitleON = false;

    //Current Streaming Option
    string currentStreamingOption;

    //Analytics
    public int videoIndex = 0;

    private void Awake()
    {
        //Event Listener Prepares For The Scene Close and Return the Audio
        EventManager.instance.AddEventListener("CloseMedia", QuitVideo);
    }

    void OnDestroy()
    {
        //Event Listener Removes
        EventManager.instance.RemoveEventListener("CloseMedia", QuitVideo);
    }

    void OnEnable()
    {
        VideoPlayerInitialize();
    }

    public void VideoPlayerInitialize()
    {
        //This playerpref will be changed when you select
        currentStreamingOption = PlayerPrefs.GetString("VideoPreferredStreamingOption", defaultStreamingOption);

        //Mark the correct Streaming option with the check mark
        SetCheckMark(currentStreamingOption);

        //Show the fist loading panel
        PreparingVideo.SetActive(true);

        //should always default presubtitles to off
        subtitleON = false;

        // All media opening, event hookup and subtitles are skipped when no player is assigned;
        // the music still fades out.
        if (_mediaPlayer != null)
        {
            //Only needs to open the correct link and nothing else
            //Each scene requires one open media containing something,
            //Not sure why, without this, we will get an error
            //This instance works even when you use audio only
            switch (currentStreamingOption)
            {
                case "HLS":
                    _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                case "MP4":
                    _mediaPlayer.OpenMedia(new MediaPath(MP4_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                case "WebM":
                    // An empty WebM link falls back to the default (HLS) link.
                    if(WebM_Link=="")
                        goto default;
                    _mediaPlayer.OpenMedia(new MediaPath(WebM_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                default:
                    _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
            }

            //Some fuctions will run when you are ready to play video
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
            //Default to subtitles disabled
            SetSubtitleVis();

            // Subtitles load only when a path is set; an empty string means none.
            if (SRT_SubPath != string.Empty)
            {
                _mediaPlayer.EnableSubtitles( new MediaPath(SRT_SubPath, MediaPathType.AbsolutePathOrURL) );
            }
        }

        //Fade Out Audio, 1s
        MusicPlayer.FadeOutMusicPlayerVolume(1);
    }

    void OnDisable()
    {
        if (_mediaPlayer != null)
            _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);

        //Fade In Audio, 1s
        MusicPlayer.FadeInMusicPlayerVolume(1);
    }

    void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            // Ready shows the start overlay and hides the preparing panel; the video waits for a
            // play call since autoPlay is false.
            case MediaPlayerEvent.EventType.ReadyToPlay:
                SetSubtitleVis();
                VideoLoaded.SetActive(true);
                VideoLoadedOverlay.SetActive(true);
                PreparingVideo.SetActive(false);

                

                break;
            case MediaPlayerEvent.EventType.Started:
                GlobalUI.SetActive(false);
                VideoLoaded.SetActive(false);
                VideoLoadedOverlay.SetActive(false);
                PreparingVideo.SetActive(false);

                SetSubtitleVis();

                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // When playback finishes, the transition modal is requested with this video's
                // index and the button UI returns.
                EventManager.instance.DispatchEvent(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT, new ShowVideoTransitionModalEvent(videoIndex, true));
                GlobalUI.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Toggles the subtitles on and off 
    /// </summary>
    public void ToggleSubtitles()
    {
        //flip the flag associated with the subtitles menu
        subtitleON = !subtitleON;
        SetSubtitleVis();
    }

    private void SetSubtitleVis()
    {
        //Toggle Actual GameObjects
        SubtitleBG.SetActive(subtitleON);
        SubtitleText.SetActive(subtitleON);
    }

    /// <summary>
    /// Changes between the HLS and MP4 streaming options 
    /// </summary>
    public void ChangeStreamingOption(string option)
    {
        // Picking the current option does nothing, so the media is not reopened.
        if(option == currentStreamingOption)
        { return; }

        // The choice is saved after the WebM check, so an empty WebM link keeps the old media,
        // check mark and stored preference.

        // Unknown option strings open nothing but still become the current option and are saved.
        switch (option)
        {
            case "HLS":
                _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;
            case "MP4":
                _mediaPlayer.OpenMedia(new MediaPath(MP4_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;
            case "WebM":
                if(WebM_Link=="")
                    return;
                _mediaPlayer.OpenMedia(new MediaPath(WebM_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;
        }

        PlayerPrefs.SetString("VideoPreferredStreamingOption", option);

        currentStreamingOption = option;

        SetCheckMark(option);

        // After reopening, the preparing panel shows until ReadyToPlay fires again.
        VideoLoaded.SetActive(false);
        VideoLoadedOverlay.SetActive(false);
        PreparingVideo.SetActive(true);
        GlobalUI.SetActive(true);

    }

    public void SetCheckMark(string option)
    {
        //Set the check mark
        HLS_Check.enabled = option == "HLS" ? true : false;
        MP4_Check.enabled = option == "MP4" ? true : false;
        WebM_Check.enabled = option == "WebM" ? true : false;
    }

    public void forceVideoPlayerPlay()
    {
        _mediaPlayer.Play();
    }

    public void restartVideo()
    {
        MusicPlayer.FadeOutMusicPlayerVolume(1);
        // Rewinds to the start without pausing, then plays, fading the music out again because it
        // is restored when playback ends.
        _mediaPlayer.Rewind(false);
        _mediaPlayer.Play();
    }

    public void QuitVideo(object e)
    {
        MusicPlayer.FadeInMusicPlayerVolume(1);
    }

    //Some of the code before is useless now because of Full HD 1920 x 1080 UI Design
    #region Scale to drag and fit to different device resolution
    private void scaleVideoPlayerCanvas()
    {
        var width  = safeRect.rect.width;
        var height = safeRect.rect.height;
        var aspectRatio = width / height;

        // 1920 / 1080 = 1.7777778, matching the UI's design resolution.
        float DesignedAspectRatio  = 1920f / 1080f;      //16:9 aspect ratio --> 1.7777778

        if(aspectRatio >= DesignedAspectRatio)
        {
            var scale = 1.0f;
            var scaleRatio_height = 1.0f;
            var scaleRatio_width = 1.0f;
            
            //this means that a screen may be 2:1 or 18.5 : 9, or 2.1 : 9
            //we want the device with the shorter side to be applied to the scaling

            if(width < helperCanvas.GetComponent<RectTransform>().rect.width)
            {
                // Example: a safe area 1600 wide gives 1600 / 1920 = 0.833; the smaller of the
                // width and height ratios is used so nothing is cut off.
                scaleRatio_width = width / 1920;
            }

            if(height < helperCanvas.GetComponent<RectTransform>().rect.height)
            {
                scaleRatio_height = height / 1080;
            }

            scale = Mathf.Min(scaleRatio_height, scaleRatio_width); 

            //should be minimum either shrink to height or width
            helperCanvas.transform.localScale = new Vector3(scale, scale, 1);
        }
        
        else //aspect ratio is thinner than deigned
        {
            //this means that a screen may be 4:3 or 18:9
            //scale by width
            var scale = aspectRatio / DesignedAspectRatio;
            helperCanvas.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
        }
    }
    #endregion
}
