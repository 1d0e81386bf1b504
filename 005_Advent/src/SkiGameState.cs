/*
 * Per-run score, difficulty level index and achievements; Reset also restores player health.
 */
using UnityEngine;

[System.Serializable]
public class SkiGameState {
	public int score;
	public int difficultyLevel;

	public GameAchievementData achievements;

	public void Reset() {
		SkiGameController.instance.player.ResetHealth();
		score = 0;
		difficultyLevel = 0;
		achievements = new GameAchievementData();
	}
}
