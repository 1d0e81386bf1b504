/*
 * Toggles the PastimeMusicPlayer between paused and playing and swaps the icon to match. The
 * starting icon reads the same PlayerPrefs key the player checks in Awake, so it agrees with
 * whether the music started. Each click decides from the audio source's actual playing state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PastimeMusicButton : MonoBehaviour
{
    #region Variables
    PastimeMusicPlayer musicPlayer;
    public Image musicButtonIcon;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;
    #endregion


    #region Unity Lifecycle
    // Start is called before the first frame update
    void Start()
    {
        musicPlayer = FindObjectOfType<PastimeMusicPlayer>();
        musicButtonIcon.sprite = (PlayerPrefs.GetInt(PastimeMusicPlayer.PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 0) == 1) ? musicOnSprite : musicOffSprite;
    }
    #endregion


    #region Public Methods
    public void onClick()
    {
        if (musicPlayer.musicSource.isPlaying)
        {
            musicPlayer.PauseMusic();
            musicButtonIcon.sprite = musicOffSprite;
        }
        else
        {
            musicPlayer.PlayMusic();
            musicButtonIcon.sprite = musicOnSprite;
        }
    }
    #endregion
}
