/*
 * Adjusts the template puzzle UI so the options button joins the gameplay controls that
 * SetUIActive turns on or off together. The menu back button is always set the opposite way, and
 * onboarding can call SetUIActive through a public wrapper.
 */
using Advent.Core;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Handles UI for the game. (Puzzles Specific)
    /// </summary>
    public class Whimsical_UIManager : Templates.Whimsy.Games.Puzzle.UIManager
    {
        [SerializeField] protected GameObject _optionsButton;
        public void SetUIActiveForOnboarding(bool active)
        {
            SetUIActive(active);
        }

        protected override void OnShowGameSelectPopup(object e)
        {
            GameTypeSelectPopupDTO dto = (GameTypeSelectPopupDTO)e;

            _gameSelectPopup.Show();
        }

        protected override void SetUIActive(bool active)
        {
            _resetButton.SetActive(active);
            _hintButton.SetActive(active);
            _gameUI.gameObject.SetActive(active);
            _backButtonGame.SetActive(active);
            _backButtonMenu.SetActive(!active);
            _optionsButton.SetActive(active);
        }
    }
}
