/*
 * Runs the carolling scene. The curtains are held on their first frame and opened after a delay,
 * then the carol button fades in and introBlocker is removed. Left clicks that miss the UI raycast
 * into the 3D scene and start the playing animation of any MusicSequencerCharacter hit. The carol
 * button makes every character carol and starts the song. Applause fires when the first
 * character's carolling clip reaches a set frame, and the button fades back in once that character
 * is idle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FTRuntime;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using Advent.Core;

[RequireComponent(typeof(AudioSource))]
public class MusicSequencerController : MonoBehaviour
{
    public MusicSequencerCharacter[] younglings;
    public AudioClip carollingSong;
    public AudioClip applauseSound;

    private AudioSource carollingSongSource;
    private bool canPlayApplause;
    /// <summary>
    /// Frame index in younglings[0]'s carolling clip at which Update plays the applause.
    /// </summary>
    private int carollingFrameToPlayApplause = 460; // I'm too lazy to add triggers and events for this.

    public bool enableInterruptiblePlaying = true;
    public SwfClipController curtains;
    public float openCurtainsDelay;
    public float carolButtonOpeningFadeDelay = 3f;
    public GameObject introBlocker;

    [Header("Play Carol Button")]
    public CanvasGroup carolButtonCG;
    private bool carolButtonFadedOut;
    private bool carolButtonOpeningLocked;
    public Button carolButton;

    void Start()
    {
        carolButtonFadedOut = true;
        carolButtonCG.alpha = 0;
        carolButtonOpeningLocked = true;

        // Paired with the fade-in in OnDestroy, so the background music returns when this object
        // is destroyed.
        MusicPlayer.FadeOutMusicPlayerVolume();
        StartCoroutine(OpenCurtains());

        carollingSongSource = GetComponent<AudioSource>();
        carollingSongSource.clip = carollingSong;
    }

    void OnDestroy()
    {
        MusicPlayer.FadeInMusicPlayerVolume();
    }

    public void FadeOutCarollingSong()
    {
        carollingSongSource.DOFade(0f, 1f);
    }

    IEnumerator OpenCurtains()
    {
        curtains.GotoAndStop(0);
        yield return new WaitForSeconds(openCurtainsDelay);
        curtains.Play();

        yield return new WaitForSeconds(carolButtonOpeningFadeDelay);
        StartCoroutine(FadeCarolButton(1f));
        carolButtonFadedOut = false;
        carolButtonOpeningLocked = false;

        introBlocker.SetActive(false);
    }

    void Update()
    {
        // younglings must hold at least one character, because the first one's carolling clip is
        // the clock for the applause.
        var anim = younglings[0].carolling;
        var currentFrame = anim.clip.currentFrame;
        // Edge trigger: the sound plays once when the frame reaches 460. The flag is re-armed only
        // after the frame drops below 460 again, for example when the clip restarts at 0.
        if (currentFrame >= carollingFrameToPlayApplause && canPlayApplause)
        {
            SFXPlayer.instance.PlaySFXInterruptable(applauseSound, applauseSound);
            canPlayApplause = false;
        }

        if (currentFrame < carollingFrameToPlayApplause && !canPlayApplause)
            canPlayApplause = true;

        // The canvas group also waits for the intro and the fade-in, while the button itself only
        // needs every character to be idle.
        carolButtonCG.interactable = !carolButtonOpeningLocked && !carolButtonFadedOut && CanPlayChristmasCarol();
        carolButton.interactable  = CanPlayChristmasCarol();
        if (Input.GetMouseButtonDown(0))
        {
            if (IsPointerOverUIObject())
            {
                return;
            }
            RaycastHit hit;
            // Needs a 3D collider within 100 units of the camera ray. Every
            // MusicSequencerCharacter on the hit object reacts.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100))
            {
                MusicSequencerCharacter[] mscs = hit.transform.gameObject.GetComponents<MusicSequencerCharacter>();

                if (mscs != null)
                {
                    // With interrupting off, one busy character on the hit object blocks all of
                    // them.
                    if (!enableInterruptiblePlaying)
                    {
                        foreach (var msc in mscs)
                        {
                            if (msc.currentState != MusicSequencerCharacter.CharacterState.Idle)
                            {
                                Debug.LogWarning("Cannot play. This charracter is not idle yet. (" + msc.name + ")");
                                return;
                            }
                        }
                    }

                    foreach (var msc in mscs)
                    {
                        msc.GoToPlaying();
                    }
                }
            }
        }

        // PlayChristmasCarol sets carolButtonFadedOut, so this brings the button back once the
        // first character has returned to idle.
        if (!carolButtonOpeningLocked && carolButtonFadedOut && younglings[0].currentState == MusicSequencerCharacter.CharacterState.Idle)
        {
            StartCoroutine(FadeCarolButton(1f));
            carolButtonFadedOut = false;
        }
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        var uGuiResultList = new System.Collections.Generic.List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, uGuiResultList);
        // Any UI raycast hit under the pointer counts as being over the UI.
        return uGuiResultList.Count > 0;
    }

    public bool CanPlayChristmasCarol()
    {
        foreach (var msc in younglings)
        {
            if (msc.currentState != MusicSequencerCharacter.CharacterState.Idle)
            {
                return false;
            }
        }

        return true;
    }

    public void PlayChristmasCarol()
    {
        if (!CanPlayChristmasCarol())
        {
            Debug.LogWarning("Cannot carol. One or more characters are not idle.");
            return;
        }

        foreach (var msc in younglings)
        {
            msc.GoToCarol();
        }

        carollingSongSource.Play();
        StartCoroutine(FadeCarolButton(0));
        carolButtonFadedOut = true;
    }

    public IEnumerator FadeCarolButton(float opacity, float duration = 0.5f)
    {
        float timer = 0;
        var startAlpha = carolButtonCG.alpha;
        // Lerps from the starting alpha. With a duration of 0.5 and 0.1 s frames, each frame
        // covers a fifth of the way, and the last line snaps to the exact target.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            carolButtonCG.alpha = Mathf.Lerp(startAlpha, opacity, timer / duration);
            yield return new WaitForEndOfFrame();
        }

        carolButtonCG.alpha = opacity;
    }
}
