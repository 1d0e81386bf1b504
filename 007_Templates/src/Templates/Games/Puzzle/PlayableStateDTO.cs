/*
 * BoardContainer and OnboardingManager come from the inspector. GameStateMachine fills in the game
 * type, the EventManager and the end callback each time play starts.
 */
using System;
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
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
