/*
 * Maps sound-effect names to clips through a static entry point. Awake builds the lookup from the
 * serialized entries, and a later entry for the same effect overwrites an earlier one.
 */
using System.Collections.Generic;

using UnityEngine;

using Advent.Core;

public class ColoringSheetSoundEffects : MonoBehaviour
{
	public static ColoringSheetSoundEffects instance;

	public enum SoundEffect
	{
		ClearSheet,
		SelectColor,
		SelectTool,
		Undo,
		Redo,
		FillColor,
		EraseColor,
	}

	[System.Serializable]
	public class SoundEffectEntry
	{
		public SoundEffect effect;
		public AudioClip clip;
	}

	public SoundEffectEntry[] soundEffectEntries;

	private Dictionary<SoundEffect, AudioClip> sfx = new Dictionary<SoundEffect, AudioClip>();

	private void Awake()
	{
		instance = this;

		sfx.Clear();
		foreach (var entry in soundEffectEntries)
			sfx[entry.effect] = entry.clip;
	}

	/// <summary>
	/// Does nothing when no instance has woken or the effect has no clip, so callers need no
	/// checks.
	/// </summary>
	public static void PlaySound(SoundEffect effect)
	{
		if (instance == null)
			return;

		if (instance.sfx.ContainsKey(effect) && instance.sfx[effect] != null)
			SFXPlayer.instance.PlaySFXInterruptable(instance.sfx[effect], instance.sfx[effect]);
	}
}
