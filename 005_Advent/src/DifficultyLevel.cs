/*
 * Serializable per-level settings: score range, scroll speed, progress-display flag.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyLevel {
    public string name;
    public int startingScore;
    public int maxScore;
    public float scrollSpeed;
    public bool showProgressPercentage = true;
}
