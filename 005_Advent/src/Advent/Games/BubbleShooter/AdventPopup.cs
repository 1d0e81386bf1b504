/*
 * Shows the end-of-round popup. ShowGameResults saves the higher of the stored high score and the
 * round score to PlayerPrefs, fills the score texts, and picks win or loss wording. It then calls
 * Show, which turns on the popup and its overlay together. The button listeners are added in
 * OnEnable and removed in OnDisable, so they exist only while the popup is active. Restart and
 * NavigateHome both hide the popup first, then either restart the manager or go back to the last
 * hub.
 */
using Advent.Core;
using DTT.BubbleShooter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.BubbleShooter
{
	public class AdventPopup : MonoBehaviour
	{
		public static string BUBBLE_SHOOTER_HIGH_SCORE_KEY = "Bubble_Shooter_High_Score";

		[SerializeField]
		private BubbleShooterManager _manager;

		[SerializeField]
		private TextMeshProUGUI _titleText;

		[SerializeField]
		private TextMeshProUGUI _contentText;

		[SerializeField]
		private TextMeshProUGUI _scoreText;

		[SerializeField]
		private TextMeshProUGUI _highScoreText;

		[SerializeField]
		private Button _restartButton;

		[SerializeField]
		private Button _homeButton;

		[SerializeField]
		private GameObject _overlay;

		private void OnEnable()
		{
			_restartButton.onClick.AddListener(Restart);
			_homeButton.onClick.AddListener(NavigateHome);
		}

		private void OnDisable()
		{
			_restartButton.onClick.RemoveListener(Restart);
			_homeButton.onClick.RemoveListener(NavigateHome);
		}

		public void Show(string title, string content = "")
		{
			_titleText.text = title;
			_contentText.text = content;
			gameObject.SetActive(value: true);
			_overlay.SetActive(value: true);
		}

		public void ShowGameResults(BubbleShooterResult results)
		{
			if (results.hasWon)
			{
				// The victory event goes out only on a win, and before the score is saved or the
				// popup appears.
				EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());
			}
			int previousHighScore = PlayerPrefs.GetInt(BUBBLE_SHOOTER_HIGH_SCORE_KEY, 0);
			// If the stored score is 120 and this round scored 90, highScore stays 120 and the
			// same value is written back.
			int highScore = Mathf.Max(previousHighScore, results.score);
			PlayerPrefs.SetInt(BUBBLE_SHOOTER_HIGH_SCORE_KEY, highScore);
			string title = (results.hasWon ? "good work. you won!" : "nice try. you lost!");
			string content = (results.hasWon ? "Play again to improve your score." : "Try again to improve your score.");
			_scoreText.text = $"Score: {results.score}";
			_highScoreText.text = $"High Score: {highScore}";
			Show(title, content);
		}

		public void Hide()
		{
			// Hide reverses Show, so the popup and overlay are always switched together.
			gameObject.SetActive(value: false);
			_overlay.SetActive(value: false);
		}

		public void Restart()
		{
			Hide();
			_manager.Restart();
		}

		public void NavigateHome()
		{
			Hide();
			SceneNavigator.GoToLastHub(SceneTransitionType.Backward);
		}
	}
}
