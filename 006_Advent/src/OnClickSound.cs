/*
 * Plays an AudioClip through the shared SFX player when a Button on the same object is clicked.
 * The clip comes from the inspector or, failing that, from a Resources path loaded in Awake. Start
 * then attaches one of three play methods to the button according to OnClickType.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class OnClickSound : MonoBehaviour
{
    public enum OnClickEventType
    {
        OnClick,
        OnClickInterruptable,
        OnClickNoOverlap,
    }

    public bool AutoAttachClickEvent = true;
    public AudioClip m_Clip;
    public string ClipResourceFilePath;
    public OnClickEventType OnClickType;

    void Awake()
    {
        // The resource path is used only when no clip is assigned directly.
        if (m_Clip == null && !string.IsNullOrEmpty(ClipResourceFilePath))
        {
            // The as cast leaves m_Clip null if the loaded asset is not an AudioClip, and every
            // play method skips a null clip.
            m_Clip = Resources.Load(ClipResourceFilePath) as AudioClip;
        }
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        Button button = GetComponent<Button>();
        // Turning AutoAttachClickEvent off leaves the button alone, so the public methods can be
        // hooked up by hand.
        if (button != null && AutoAttachClickEvent == true)
        {
            switch (OnClickType)
            {
                case OnClickEventType.OnClickInterruptable:
                    button.onClick.AddListener(OnClickInterruptable); break;
                case OnClickEventType.OnClickNoOverlap:
                    button.onClick.AddListener(OnClickNoOverlap); break;
                // OnClickEventType.OnClick also falls through to this default branch.
                default:
                    button.onClick.AddListener(OnClick); break;
            }
        }
    }

    public void OnClick()
    {
        if (m_Clip != null)
        {
            SFXPlayer.instance.PlayOneShot(m_Clip);
        }
    }

    public void OnClickNoOverlap()
    {
        if (m_Clip != null)
        {
            SFXPlayer.instance.PlayOneShotOverlap(m_Clip, false);
        }
    }

    float lastPlayTime;
    public void PlayOneShotDelay(float length)
    {
        // Throttles playback: with length 0.5 and a last play at 10.0, a call at 10.3 is skipped
        // because 0.3 is not above 0.5, while a call at 10.6 plays.
        if (m_Clip != null && Time.time - lastPlayTime > length)
        {
            lastPlayTime = Time.time;
            SFXPlayer.instance.PlayOneShot(m_Clip);
        }
    }

    public void OnClickInterruptable()
    {
        if (m_Clip != null)
        {
            // This component is passed along with the clip, unlike EasterEggCycle, which passes
            // null.
            SFXPlayer.instance.PlaySFXInterruptable(m_Clip, this);
        }
    }
}
