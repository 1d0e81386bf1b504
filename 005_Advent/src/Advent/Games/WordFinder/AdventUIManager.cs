/*
 * Drives the word finder's UI around its game manager. When a game finishes, it saves the best
 * time to PlayerPrefs and shows it with the latest time. Restart, exit and difficulty changes go
 * through confirm modals, whose confirm action restarts the game or leaves the scene. The
 * difficulty toggles are set without firing listeners, so only a user change asks for
 * confirmation. Narrower screens get the word holder moved and both holders scaled down.
 */
using Advent.Core;
using DTT.Utils.Extensions;
using DTT.MiniGame.WordFinder;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.WordFinder
{
    public class AdventUIManager : MonoBehaviour
    {
        [SerializeField]
        private AdventGameManager gameManager;
        [SerializeField]
        private float wordHolderPosition = 478;

        [Header("Game Over Modal")]
        [SerializeField] private GameObject winModal;
        [SerializeField] private TextMeshProUGUI timeText;

        [Header("Difficulty Modal")]
        [SerializeField] private GameObject difficultyModal;
        [SerializeField] private Toggle easyToggle;
        [SerializeField] private Toggle hardToggle;

        [Header("ConfirmModals")] 
        [SerializeField] private ConfirmModal exitConfirmModal;
        [SerializeField] private ConfirmModal restartConfirmModal;

        [Header("4:3 Adjustments")] 
        [SerializeField] GameObject wordHolder;
        [SerializeField] GameObject letterHolder;

        private void Start()
        {
            gameManager.Finish += OnGameFinish;

            ResetDifficultyToggles();
            easyToggle.onValueChanged.AddListener(a => ToggleValueChanged(easyToggle, false));
            hardToggle.onValueChanged.AddListener(a => ToggleValueChanged(hardToggle, true));

            // An aspect below 1.5 includes 4:3 (about 1.33) but not 16:9 (about 1.78).
            if (Camera.main.aspect < 1.5f)
            {
                wordHolder.GetRectTransform().anchoredPosition = new Vector3(wordHolderPosition, wordHolder.GetRectTransform().anchoredPosition.y);
                wordHolder.GetRectTransform().localScale = new Vector3(0.9f, 0.9f, 1);
                letterHolder.GetRectTransform().localScale = new Vector3(0.9f, 0.9f, 1);
            }
        }

        private void OnGameFinish(WordFinderResult result)
        {
            // With no saved time, float.MaxValue makes the first finish the best.
            float bestTime = PlayerPrefs.GetFloat(BestTimeKey, float.MaxValue);
            bestTime = Mathf.Min(bestTime, result.TimeTaken);
            PlayerPrefs.SetFloat(BestTimeKey, bestTime);
            
            timeText.text = "Best Time: " + FormatTime(bestTime) + "  |  Time: " + FormatTime(result.TimeTaken);

            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new {});
        }

        public void ConfirmPlayAgain()
        {
            restartConfirmModal.SetupModal(() =>
            {
                 gameManager.sfxManager.PlayStartSFX();
                // The start sound plays before the modal is hidden and the game restarts.
                OnPlayAgainClicked();  
            }, () => {}); 
            
            restartConfirmModal.showModal();
        }

        public void OnPlayAgainClicked()
        {
            winModal.SetActive(false);
            gameManager.StartGame();
        }

        public void OnExitButtonClicked()
        {
            // Cancelling only closes the modal.
            exitConfirmModal.SetupModal(() => SceneNavigator.GoToLastHub(), () => {}); 
            exitConfirmModal.showModal();
        }

        private string BestTimeKey = "WordFinder_BestTime";
        
        private void ResetDifficultyToggles()
        {
            easyToggle.SetIsOnWithoutNotify(!gameManager.IsHardDifficulty);
            hardToggle.SetIsOnWithoutNotify(gameManager.IsHardDifficulty);
        }

        private void ToggleValueChanged(Toggle toggle, bool isHardDifficulty)
        {
            // Ignores a toggle being switched off and any choice that matches the current
            // difficulty.
            if (!toggle.isOn || isHardDifficulty == gameManager.IsHardDifficulty)
            {
                return;
            }

            restartConfirmModal.SetupModal(
                () =>
                {
                    // Saved as 1 for hard and 0 for easy before the game restarts.
                    PlayerPrefs.SetInt("WordFinder_Difficulty", isHardDifficulty ? 1 : 0);

                    gameManager.sfxManager.PlayStartSFX();
                    gameManager.StartGame();
                    difficultyModal.SetActive(false);
                },
                () =>
                {
                    // Cancelling puts the toggles back to the current difficulty and reopens the
                    // difficulty modal.
                    ResetDifficultyToggles();
                    difficultyModal.SetActive(true);
                });

            // The difficulty modal is hidden while the confirm modal is shown.
            difficultyModal.SetActive(false);
            restartConfirmModal.showModal();
        }

        /// <summary>
        /// Truncates to whole seconds: 125.7 gives "02:05", and more than 99 minutes shows extra
        /// digits.
        /// </summary>
        public static string FormatTime(float seconds)
        {
            int minutes = Mathf.FloorToInt(seconds / 60F);
            int secs = Mathf.FloorToInt(seconds % 60F);

            return string.Format("{0:D2}:{1:D2}", minutes, secs);
        }
    }
}
