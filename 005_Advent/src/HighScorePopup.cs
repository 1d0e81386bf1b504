/*
 * Slides a popup into view when the ShowHighScorePopup event is dispatched, holds it there, then
 * slides it back with a DOTween sequence. The hidden and shown positions are captured in Start
 * from the popup's own layout, and the listener is removed in OnDestroy.
 */
using Advent.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HighScorePopup : MonoBehaviour
{
	[SerializeField] private RectTransform highScorePopup;

	[SerializeField] private float expandDuration = 0.75f;
	[SerializeField] private float popupDuration = 1f;

	private Vector2 hiddenPosition;
	private Vector2 extendedPosition;

	public static string SHOW_HIGH_SCORE_POPUP_EVENT = "ShowHighScorePopup";

	private void Start()
	{
		// Hidden means x equals the popup's own width, keeping the current y; a popup 400 wide
		// rests at x = 400.
		hiddenPosition = new Vector2(highScorePopup.rect.width, highScorePopup.anchoredPosition.y);
		extendedPosition = new Vector2(0, highScorePopup.anchoredPosition.y);
		highScorePopup.anchoredPosition = hiddenPosition;

		EventManager.instance.AddEventListener(SHOW_HIGH_SCORE_POPUP_EVENT, ToggleHighScorePopup);
	}

	private void OnDestroy()
	{
		EventManager.instance.RemoveEventListener(SHOW_HIGH_SCORE_POPUP_EVENT, ToggleHighScorePopup);
	}

	public void ToggleHighScorePopup(object e)
	{
		Debug.Log($"Go to {hiddenPosition.x.ToString()}");
		// With the defaults, one run lasts 0.75 + 1 + 0.75 = 2.5 seconds; a new event starts
		// another sequence without stopping a running one.
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(highScorePopup.DOAnchorPos(extendedPosition, expandDuration));
		mySequence.AppendInterval(popupDuration);
		mySequence.Append(highScorePopup.DOAnchorPos(hiddenPosition, expandDuration));
	}

	public void Test()
	{
		ToggleHighScorePopup(null);
	}
}
