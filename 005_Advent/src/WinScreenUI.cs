/*
 * Fills in the win modal. ShowScore shows the overlay, the level, the score next to the stored
 * high score, and a star count. Level 20 gets its own buttons and message and a shorter modal. The
 * second ShowScore overload only rewrites the score line, either as scores or as moves.
 */
using UnityEngine;
using TMPro;

public class WinScreenUI : MonoBehaviour
{
	public GameObject[] stars;

	public GameObject winModal;
	public GameObject overlay;

	public TextMeshProUGUI scoreText;
	public TextMeshProUGUI levelText;
	public TextMeshProUGUI messageText;

	public RectTransform selectLevelButton;

	public GameObject standardButtonsParent;
	public GameObject level20ButtonsParent;
	public GameObject nextLevelButton;

	public void ShowScore(int score, int level, bool showStars, int starScore)
	{
		overlay.SetActive(true);

		// Hides every star first, so a call without stars shows none.
		ShowStars(0);

		levelText.text = "level " + level.ToString();
		scoreText.text = score.ToString();

		// Replaces the plain score set just above. When no high score is stored for the level,
		// PlayerPrefs returns the current score, so a first win shows the same number twice.
		scoreText.text = "High Score: " + PlayerPrefs.GetInt("match3_high_score_" + level, score).ToString() + "  |  Score: " + score.ToString();


		if(showStars)
		{
			ShowStars(starScore);
		}

		//Change buttons and modal height depending on the level.
		if (level == 20)
		{
			standardButtonsParent.SetActive(false);
			level20ButtonsParent.SetActive(true);

			SetModalHeight(582f);

			messageText.text = "Great job!";
		}
		else
		{
			standardButtonsParent.SetActive(true);
			level20ButtonsParent.SetActive(false);

			SetModalHeight(650f);

			messageText.text = "Great job! Try the next level.";
		}
	}

	/// <summary>
	/// Only the score text changes. In matchMakerMode the values are labelled as moves.
	/// </summary>
	public void ShowScore(int score, int highscore, bool matchMakerMode = false)
	{
		if(matchMakerMode)
		{
			scoreText.text = "Best Moves: " + highscore.ToString() + "  |  Moves: " + score.ToString();
		}
		else
		{
			scoreText.text = "High Score: " + highscore.ToString() + "  |  Score: " + score.ToString();
		}
	}

	private void ShowStars(int score)
	{
		for(int i = 0; i < stars.Length; ++i)
		{
			// Star i is shown when score is at least i + 1: a score of 2 with three stars shows
			// the first two.
			stars[i].SetActive(score >= i + 1);

		}
	}

	private void SetModalHeight(float height)
	{
		var rt = winModal.GetComponent<RectTransform>();
		var delta = rt.sizeDelta;
		delta.y = height;
		rt.sizeDelta = delta;
	}
}
