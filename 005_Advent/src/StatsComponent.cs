/*
 * Counts games played and won per game in PlayerPrefs. Keys are the game name with ".txt" removed,
 * plus ".played" or ".won".
 */
using UnityEngine;

public class StatsComponent : MonoBehaviour {

    private string _gameId (string game) {
        // Every ".txt" is removed, so "game.txt" and "game" share the same counters.
        return game.Replace(".txt", "");
    }

	public int GetGamesPlayed (string game) {
        return PlayerPrefs.GetInt(_gameId(game) + ".played", 0);
	}

    public int GetGamesWon (string game) {
        return PlayerPrefs.GetInt(_gameId(game) + ".won", 0);
    }

    public void IncrementGamesWon (string game) {
        int gamesWon = GetGamesWon(game);
        int gamesPlayed = GetGamesPlayed(game);
        // An increment never lifts wins above plays. With 3 played and 3 won, the count stays 3;
        // with 0 played and 0 won, it is stored as 0.
        if (gamesWon >= gamesPlayed) gamesWon = gamesPlayed - 1;
        PlayerPrefs.SetInt(_gameId(game) + ".won", gamesWon + 1);
    }

	public void IncrementGamesPlayed (string game) {
        int gamesPlayed = GetGamesPlayed(game);
        PlayerPrefs.SetInt(_gameId(game) + ".played", gamesPlayed + 1);
	}

    public void ResetGame (string game) {
        PlayerPrefs.DeleteKey(_gameId(game) + ".played");
        PlayerPrefs.DeleteKey(_gameId(game) + ".won");
    }
}
