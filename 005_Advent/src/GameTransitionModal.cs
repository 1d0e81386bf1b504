/*
 * Fills the transition modal for one day from the GameTransitionModalData asset, reading its array
 * at day minus one, and picks the visible buttons from that entry's button option. PrepareModal
 * must run before GoToVideo or GoToGame, because both use the day and entry it stores.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GameTransitionModal : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameText;
	[SerializeField] private TextMeshProUGUI infoText;
	[SerializeField] private TextMeshProUGUI dayText;
	[SerializeField] private Image thumb;
	[SerializeField] private Image day25Image;

	[SerializeField] private GameObject replayVideoButton;
	[SerializeField] private GameObject justReplayVideoButton;
	[SerializeField] private GameObject playActivityButton;
	[SerializeField] private GameTransitionModalData gameInfo;

	private GameTransitionModalInfo currentGameInfo;

	private int currentVideoIndex;

	public void PrepareModal(int day)
	{
		// Days are 1-based; zero or a negative day leaves the modal and the stored day unchanged.
		if (day <= 0)
		{
			return;
		}

		currentVideoIndex = day;
		currentGameInfo = gameInfo.gameTransitionData[day - 1];

		dayText.text = $"day {day}";

		nameText.text = currentGameInfo.headerText;
		infoText.text = currentGameInfo.bodyText;
		thumb.sprite = currentGameInfo.image;

		day25Image.gameObject.SetActive(day == 25);

		// PLAY_GAME and GET_STARTED show the replay and play buttons and set the play label;
		// JUST_VIDEO shows only the standalone replay button; any other option leaves the buttons
		// as they were.
		switch (currentGameInfo.buttonOption)
		{
			case GameTransitionButtonOption.PLAY_GAME:
				playActivityButton.GetComponentInChildren<TextMeshProUGUI>().text = "Play Game";
				ToggleButtons(false);
				break;
			case GameTransitionButtonOption.GET_STARTED:
				playActivityButton.GetComponentInChildren<TextMeshProUGUI>().text = "Get Started";
				ToggleButtons(false);
				break;
			case GameTransitionButtonOption.JUST_VIDEO:
				ToggleButtons(true);
				break;
			default:
				break;
		}
	}

	public void GoToVideo()
	{
		SceneNavigator.GoToGenericVideoScene(currentVideoIndex);
	}

	public void GoToGame()
	{
		SceneNavigator.GoToScene(currentGameInfo.sceneName);
	}

	private void ToggleButtons(bool onlyReplay)
	{
		justReplayVideoButton.SetActive(onlyReplay);
		replayVideoButton.SetActive(!onlyReplay);
		playActivityButton.SetActive(!onlyReplay);
	}

	/// <summary>
	/// Relabels the replay button that appears beside the play button, not the standalone replay
	/// button.
	/// </summary>
	public void SetReplayText(string text)
	{
		replayVideoButton.GetComponentInChildren<TextMeshProUGUI>().text = text;
	}
}
