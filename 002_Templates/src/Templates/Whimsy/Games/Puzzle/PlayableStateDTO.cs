/*
 * Board container and onboarding manager are set in the inspector; the other fields are filled by
 * GameStateMachine before play starts.
 */
using System;
using Advent.Core;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
	[Serializable]
	public class PlayableStateDTO : BaseStateDTO
	{
		public Transform BoardContainer;
		public OnboardingManager OnboardingManager;
		[NonSerialized] public GameTypeAssetsDTO GameTypeSelected;
		[NonSerialized] public EventManager EventManager;
		[NonSerialized] public Action OnGameEnded;
	}
}
