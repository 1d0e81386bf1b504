/*
 * Keeps the audio toggle switch in step with the music and SFX volume sliders: it is forced off
 * when both are at or below 0.01 and forced on otherwise. At Start it is also forced off when both
 * saved volumes in PlayerPrefs equal -80.
 */
using Advent.Audio;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class PeanutsSettingsHelper : MonoBehaviour
{
	[SerializeField] private Slider musicSlider;
	[SerializeField] private Slider sfxSlider;
	[SerializeField] private ToggleSwitch audioSwitch;

	private float sliderValueThreshold = 0.01f;

	private void Start()
	{
		musicSlider.onValueChanged.AddListener(OnVolumeSliderChanged);
		sfxSlider.onValueChanged.AddListener(OnVolumeSliderChanged);

		// A missing key reads as 0, so this takes effect only when both volumes were saved at
		// exactly -80.
		if (PlayerPrefs.GetFloat("MusicPlayerVolume", 0f) == -80f &&
			PlayerPrefs.GetFloat("SFXPlayerVolume", 0f) == -80f)
		{
			audioSwitch.ForceToggleState(false, false);
		}
	}

	private void OnVolumeSliderChanged(float e)
	{
		if (musicSlider.value <= sliderValueThreshold && sfxSlider.value <= sliderValueThreshold)
		{
			audioSwitch.ForceToggleState(false, false);
			return;
		}

		audioSwitch.ForceToggleState(true, false);
	}

	private void OnDestroy()
	{
		musicSlider.onValueChanged.RemoveListener(OnVolumeSliderChanged);
		sfxSlider.onValueChanged.RemoveListener(OnVolumeSliderChanged);
	}
}
