/*
 * Onboarding rules for the word-finder game. Preparing marks an introduction only on the manager's
 * first run, and closing that introduction starts the game once.
 */
using Advent.Core;
using UnityEngine;
using DTT.MiniGame.WordFinder;
using DG.Tweening;

public class WordSearchStepRules : StepRules
{
	public override void ApplySpecialStepRule(int stepNumber)
	{
		
	}

	public bool IsIntroduction = true;

	public WordFinderManager manager;

	public override void CloseOnboarding()
	{
		if (IsIntroduction)
		{
			IsIntroduction = false;
			manager.StartGame();
		}
	}

	public override void PrepareOnboarding()
	{
		IsIntroduction = manager.IsFirstRun;
	}
}
