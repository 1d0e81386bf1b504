/*
 * A ScriptableObject asset that holds an ordered list of prompts, each a sprite and a text, and
 * returns one either by zero-based index with a range check or by one-based day number that wraps
 * around the list. Both lookups log a warning and return null when they have no entry to give.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DailyPromptData", menuName = "ScriptableObjects/Daily Prompt Data")]
public class DailyPromptData : ScriptableObject
{
	[Header("Daily Prompt Collection")]
	public List<DailyPromptDayInfo> dailyPrompts = new List<DailyPromptDayInfo>();

	public DailyPromptDayInfo GetPromptByIndex(int index)
	{
		if (index >= 0 && index < dailyPrompts.Count)
		{
			return dailyPrompts[index];
		}

		Debug.LogWarning($"Index {index} is out of range for daily prompts collection.");
		return null;
	}

	public DailyPromptDayInfo GetPromptForDay(int dayNumber)
	{
		if (dailyPrompts.Count == 0)
		{
			Debug.LogWarning("No daily prompts available in this collection.");
			return null;
		}

		// Wrap the day number using modulo to ensure it stays within the range of available prompts
		int wrappedIndex = (dayNumber - 1) % dailyPrompts.Count;

		// Example with 5 prompts: day 7 gives (7 - 1) % 5 = 1, the second prompt, and day 5 gives
		// index 4, the last one.
		return dailyPrompts[wrappedIndex];
	}

	public int GetPromptCount()
	{
		return dailyPrompts.Count;
	}

	public bool HasPrompts()
	{
		return dailyPrompts.Count > 0;
	}
}

[Serializable]
public class DailyPromptDayInfo
{
	[Header("Daily Prompt Info")]
	public Sprite sprite;

	[TextArea(3, 6)]
	public string text;

	// Default constructor
	public DailyPromptDayInfo()
	{
		sprite = null;
		text = "";
	}

	// Custom constructor
	public DailyPromptDayInfo(Sprite sprite, string text)
	{
		this.sprite = sprite;
		this.text = text;
	}
}
