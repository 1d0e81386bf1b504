using UnityEngine;
using Advent.Core;

public class BaubleAudioEventHandler : MonoBehaviour
{
    private Bauble _bauble;
    public AudioClip m_Clip;
    // Resource file path for AudioClip asset (used only if AudioClip asset is not directly referenced)
    public string ClipResourceFilePath;

    /// <summary>
    /// Subscribes in Awake and unsubscribes in OnDestroy, so a destroyed handler never plays.
    /// </summary>
    private void Awake() {
        _bauble = GetComponent<Bauble>();

        _bauble.OnInteract += HandleInteract;

        // Check if the AudioClip asset is null and the ClipResourceFilePath is not empty/null.
        // If so, then load the audioClip from the resource file path
        if (m_Clip == null && !string.IsNullOrEmpty(ClipResourceFilePath)) {
            // The "as" cast leaves m_Clip null if the asset is not an AudioClip, and
            // HandleInteract then stays silent.
            m_Clip = Resources.Load(ClipResourceFilePath) as AudioClip;
        }
    }

    private void HandleInteract() {
         if (m_Clip != null) {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(m_Clip);
        }
     }

    private void OnDestroy() {
        _bauble.OnInteract -= HandleInteract;
    }

}
