/*
 * Onboarding step rules for the tile slider. Step 4 syncs the size toggles to the saved board
 * size. PrepareOnboarding records whether this is a first run or whether the selection screen is
 * open, and CloseOnboarding then applies the chosen size either directly or through a confirmation
 * modal.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TileSliderStepRule : StepRules
{
	public OnboardingManager OnboardingManager;

	public UIScript UIScript;

	public TileSliderPuzzleSelectionScreen PuzzleSelectionScreen;

	private bool IsFirstRun;

	private int boardSizeIndex;
	public Toggle[] sizeToggles;

	public override void ApplySpecialStepRule(int stepNumber)
	{

		switch (stepNumber)
		{
			case 4:
				UpdateSizeToggles();
				break;
		}
	}

	private void UpdateSizeToggles()
	{
		if(sizeToggles.Length == 0)
		{
			return;
		}

		// The value is 0 when nothing is saved, so the first toggle is selected by default;
		// clamping keeps out-of-range saved values on a valid toggle.
		boardSizeIndex = PlayerPrefs.GetInt("TileBoardSizeIndex");
		int clampedIndex = Mathf.Clamp(boardSizeIndex, 0, sizeToggles.Length - 1);

		for(int i = 0; i < sizeToggles.Length; i++)
		{
			// The without-notify setter changes the visuals without firing toggle callbacks.
			sizeToggles[i].SetIsOnWithoutNotify(i == clampedIndex);
		}
	}

	public override void PrepareOnboarding()
	{
		IsFirstRun = OnboardingManager.IsFirstRun || PuzzleSelectionScreen.gameObject.activeInHierarchy;
	}

	public override void CloseOnboarding()
	{
		if (IsFirstRun)
		{
			UIScript.SetBoardSize(boardSizeIndex);
		}
		else
		{
			UIScript.SetBoardSizeWithConfirmationModal(boardSizeIndex);
		}
	}

	public void SetBoardSize(int boardSizeIndex)
	{
		this.boardSizeIndex = boardSizeIndex;
	}
}
