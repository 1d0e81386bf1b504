/*
 * Connects a music slider and an SFX slider to the MusicPlayer singleton. On Start the sliders
 * take the player's normalized volumes, and afterwards each slider change writes back to the
 * player and swaps that slider's icon. Mute helpers set a slider to 0 or 1 and rely on the same
 * change listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class VolumeController : MonoBehaviour
    {
        [Header("Music Volume Slider")]
        [SerializeField] private Slider musicSlider;
        [SerializeField] private Image musicVolumeIconImage;
        
        [Header("SFX Volume Slider")]
        [SerializeField] private Slider sfxSlider;
        [SerializeField] private Image sfxVolumeIconImage;
        
        [Header("Volume Slider Icon Images")]
        [SerializeField] private Sprite volumeOffSprite;
        [SerializeField] private Sprite volumeHalfSprite;
        [SerializeField] private Sprite volumeFullSprite;

        private MusicPlayer musicPlayer;

        void Start()
        {
            musicPlayer = MusicPlayer.instance;
            // Values are set before the listeners are added, so loading them does not write back
            // to the player.
            musicSlider.value = musicPlayer.GetMusicVolumeNormalized();
            sfxSlider.value = musicPlayer.GetSFXVolumeNormalized();
            musicSlider.onValueChanged.AddListener(delegate {onMusicVolumeChange(musicSlider.value); });
            sfxSlider.onValueChanged.AddListener(delegate {onSFXVolumeChange(sfxSlider.value); });
            updateMusicSliderIcon();
            updateSFXSliderIcon();
        }

        public void onMusicVolumeChange(float linearVolume)
        {
            musicPlayer.SetMusicVolumeNormalized(linearVolume);
            updateMusicSliderIcon();
        }

        public void onSFXVolumeChange(float linearVolume)
        {
            musicPlayer.SetSFXVolumeNormalized(linearVolume);
            updateSFXSliderIcon();
        }

        /// <summary>
        /// Clicking an icon always mutes; it never toggles back on.
        /// </summary>
        public void onMusicSliderIconClicked()
        {
            toggleMusic(mute: true);
        }

        public void onSFXSliderIconClicked()
        {
            toggleSFX(mute: true);
        }

        public void toggleAllAudio(bool mute)
        {
            toggleMusic(mute);
            toggleSFX(mute);
        }

        public void toggleMusic(bool mute)
        {
            // Unmuting sets full volume, not the level before muting; changing the value fires
            // onValueChanged, which updates the player.
            float newLinearValue = mute ? 0 : 1;
            musicSlider.value = newLinearValue;
            updateMusicSliderIcon();
        }

        public void toggleSFX(bool mute)
        {
            float newLinearValue = mute ? 0 : 1;
            sfxSlider.value = newLinearValue;
            updateSFXSliderIcon();
        }

        private void updateMusicSliderIcon()
        {
            updateVolumeSliderIcon(musicSlider, musicVolumeIconImage);
        }

        private void updateSFXSliderIcon()
        {
            updateVolumeSliderIcon(sfxSlider, sfxVolumeIconImage);
        }

        /// <summary>
        /// Values at or below 0.0001 count as off so near-zero floats show the off icon; e.g. 0.3
        /// gives the half sprite and 0.75 the full one.
        /// </summary>
        private void updateVolumeSliderIcon(Slider volumeSlider, Image volumeSliderIcon)
        {
            if (volumeSliderIcon == null || volumeSlider == null)
                return;

            if (volumeSlider.value <= 0.0001)
            {
                volumeSliderIcon.sprite = volumeOffSprite;
            } else if (volumeSlider.value <= 0.5)
            {
                volumeSliderIcon.sprite = volumeHalfSprite;
            } else
            {
                volumeSliderIcon.sprite = volumeFullSprite;
            }
        }
    }
}
