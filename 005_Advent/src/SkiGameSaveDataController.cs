/*
 * Keeps one static saved achievement record, loaded from storage under a single key on Awake. At
 * the end of each run, the run's achievements are merged into it and it is written back. The merge
 * keeps the higher score, ORs the flags, adds hearts and counts the play.
 */
using UnityEngine;

public class SkiGameSaveDataController : MonoBehaviour {
	const string SKIGAME_SAVEDATA_KEY = "SkiGameSaveData";

	public static GameAchievementData saveData = new GameAchievementData();

	public void Awake(){
		LoadSkiGameData();
	}

	public static void UpdateSaveData() {
		if(saveData == null) {
			LoadSkiGameData();
		}

		SkiGameState gameState = SkiGameController.instance.gameState;
		GameAchievementData achievements = gameState.achievements;

		saveData.highScore = Mathf.Max(saveData.highScore, gameState.score);
		saveData.collectedSantaHat |= achievements.collectedSantaHat;
		saveData.timesPlayed++;
		saveData.totalHeartsCollected += achievements.totalHeartsCollected;

		// If either present array is not ten long, the merge stops here and nothing is written,
		// though the counters above were already changed in memory.
		if(saveData.uniquePresentsCollected.Length != achievements.uniquePresentsCollected.Length) {
			return;
		}

		if(saveData.uniquePresentsCollected.Length != 10) {
			return; 
		}

            for(int i = 0; i < 10; i++)
			saveData.uniquePresentsCollected[i] |= achievements.uniquePresentsCollected[i];

        StorageInterface.Storage.SetStringStringDictionary(SKIGAME_SAVEDATA_KEY, saveData.ToStringStringDictionary(), new StorageInterface.LocationEventData[] { (StorageInterface.LocationEventData)"PlayerPrefs" });

	}

	public static GameAchievementData LoadSkiGameData() {
		saveData = GameAchievementData.FromStringStringDictionary(StorageInterface.Storage.GetStringStringDictionary(SKIGAME_SAVEDATA_KEY, (StorageInterface.LocationEventData)"PlayerPrefs", null));
        return saveData;
    }


	public static void ClearSkiGameData() {
		saveData = new GameAchievementData();
		StorageInterface.Storage.DeleteKey((StorageInterface.LocationEventData)"PlayerPrefs", SKIGAME_SAVEDATA_KEY);
	}
}
