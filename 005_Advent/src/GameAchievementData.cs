/*
 * Holds achievement totals, either for one run or for saved data, and converts them to and from a
 * flat string-to-string dictionary. Numbers are written with ToString and read back with
 * int.Parse. The Santa hat flag is stored as "1" or "0", and the ten present flags as one string
 * of ten '0'/'1' characters. A null dictionary or a missing key leaves that field at the default
 * of a new instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameAchievementData {
	public int highScore;

	public bool collectedSantaHat;
	public bool[] uniquePresentsCollected = new bool[10];
	public int timesPlayed;
	public int totalHeartsCollected;

	public int GetNumberOfUniquePresentsCollected() {
        var count = 0;
		foreach(var present in uniquePresentsCollected) {
			if(present) count++;
		}
		return count;
	}
	
	public Dictionary<string, string> ToStringStringDictionary() {
		
        Dictionary<string, string> ret = new Dictionary<string, string>();
		
        ret.Add("highScore", highScore.ToString());
		ret.Add("collectedSantaHat", collectedSantaHat ? "1" : "0");
		ret.Add("timesPlayed", timesPlayed.ToString());
		ret.Add("totalHeartsCollected", totalHeartsCollected.ToString());

		ret.Add("uniquePresentsCollected", PresentArrayToString(uniquePresentsCollected));

		return ret;
	}

	public static GameAchievementData FromStringStringDictionary(Dictionary<string, string> data) {
        GameAchievementData ret = new GameAchievementData();

		if(data == null) {
			return ret;
		}

		string output;

		if(data.TryGetValue("highScore", out output)) {
			ret.highScore = int.Parse(output);
		}

		if(data.TryGetValue("collectedSantaHat", out output)) {
			// Any stored value other than exactly "1" reads as false.
			ret.collectedSantaHat = output == "1";
		}

		if(data.TryGetValue("timesPlayed", out output)) {
			ret.timesPlayed = int.Parse(output);
		}

		if(data.TryGetValue("totalHeartsCollected", out output)) {
			ret.totalHeartsCollected = int.Parse(output);
		}

		if(data.TryGetValue("uniquePresentsCollected", out output)) {
			ret.uniquePresentsCollected = StringToPresentArray(output);
		}
		
        return ret;
	}

	private static string PresentArrayToString(bool[] flags) {
        string s = "";
		foreach(bool f in flags) {
			s += f ? "1" : "0";
		}
		return s;
	}

	private static bool[] StringToPresentArray(string flags) {
        bool[] p = new bool[10];
		// A string of any length other than 10 gives all-false flags, not a partial read; for
		// example "101" yields ten false entries.
		if(flags.Length != 10) {
			return p;
		}
		for(int i = 0; i < 10; i++) {
			p[i] = flags[i] == '1';
		}
		return p;
	}
}
