/*
 * Plays one clip from an array indexed by the slider value.
 */
using UnityEngine;

using Advent.Core;
public class ColoringSheetSliderSFX : MonoBehaviour
{
	public AudioClip[] clips;

	public void PlaySliderSFX(float value)
	{
		// Truncates the value, so 2.7 plays clips[2]; the value must fall within the array's
		// range.
		int index = (int)value;
		SFXPlayer.instance.PlaySFXInterruptable(clips[index], this);
	}
}
