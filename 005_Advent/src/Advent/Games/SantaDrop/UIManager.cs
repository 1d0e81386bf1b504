/*
 * Shows SantaDrop scores, the next-piece icon and the game-over modal, and wraps exit and restart
 * in confirm modals. It listens to GameManager.OnNewGame and OnScoreUpdated only from Init onward
 * and removes both in OnDestroy. While a confirm modal is open, the dropper is paused through the
 * EventManager event names defined on PieceDropper.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

namespace Advent.Games.SantaDrop
{
    public class UIManager : MonoBehaviour
    {       
        /// <summary>
        /// PlayerPrefs keys read when the game-over modal is shown.
        /// </summary>
        private string HighScoreKey = "SantaDrop_HighScore";
        private string HighScoreSantasKey = "SantaDrop_HighScoreSantas";

        [SerializeField]
        private SpriteRenderer NextPieceIcon;

        [SerializeField]
        TextMeshProUGUI scoreText;

        [SerializeField]
        TextMeshProUGUI santaText;

        [Header("Game Over Modal")]
        [SerializeField]
        private GameObject gameOverContainer;

        [SerializeField]
        private TextMeshProUGUI gameOverScoreText;

        [SerializeField]
        private TextMeshProUGUI gameOverSantasText;

        [Header("Confirm Modals")]
        [SerializeField]
        private ConfirmModal exitConfirmModal;

        [SerializeField]
        private ConfirmModal restartConfirmModal;

        private GameManager gameManager;

        public void Init(GameManager manager) 
        {
            // Subscribing here rather than in Awake means no new-game or score events reach this
            // UI before Init runs.
            GameManager.OnNewGame += OnNewGame;
            GameManager.OnScoreUpdated += UpdateScore;
            gameManager = manager;
        }

        private void OnNewGame()
        {
            scoreText.text = "0";
            santaText.text = "0";
            gameOverContainer.SetActive(false);           
        }

        void UpdateScore(int score, int santas)
        {
            scoreText.text = score.ToString();
            santaText.text = santas.ToString();
        }

        public void SetNextPieceIcon(Sprite icon)
        {
            NextPieceIcon.sprite = icon;
        }

        /// <summary>
        ///   Show end-game modal
        /// </summary>
        public void ShowGameOverModal(int score, int santas)
        {
            // When nothing is stored under the key, GetInt returns the default given, so the
            // current score is shown as the high score; the santa count works the same way.
            var highscore = PlayerPrefs.GetInt(HighScoreKey, score);

            var mostSantas = PlayerPrefs.GetInt(HighScoreSantasKey, santas);

            gameOverScoreText.text = string.Format("Score: {0}\nHigh Score: {1}", score, highscore);            
            gameOverSantasText.text = string.Format("Santas: {0}\nMost Santas: {1}", santas, mostSantas);
          
            StartCoroutine(showEndGameCanvasGroup(gameOverContainer.GetComponent<CanvasGroup>()));
        }

        private IEnumerator<WaitForSeconds> showEndGameCanvasGroup(CanvasGroup cg)
        {
            // Alpha is zeroed before activation so the container appears invisible; the timeline
            // is a 1 s wait, a 1 s DOTween fade and another 1 s wait, so particles start about 2 s
            // in, once the fade is done.
            cg.alpha = 0f;
            gameOverContainer.SetActive(true);
            yield return new WaitForSeconds(1f);
            cg.DOFade(1f, 1f);
            yield return new WaitForSeconds(1f);

            // Finds every games_particleSequencer that is active in the scene at that moment.
            var emitters = FindObjectsOfType<games_particleSequencer>();
            foreach(var emitter in emitters)
            {
                emitter.PlayParticles();
            }
        }

        public void ConfirmExit()
        {
            // Pauses the dropper before the modal opens; only the cancel callback dispatches the
            // unpause, which re-enables the dropper through its delayed path.
            EventManager.instance.DispatchEvent(PieceDropper.PAUSE_DROPPER_EVENT, new object());
            exitConfirmModal.SetupModal(() =>
                {
                    SceneNavigator.GoToLastHub();
                },
                () =>
                {
                    EventManager.instance.DispatchEvent(PieceDropper.UNPAUSE_DROPPER_EVENT, new object());
                }
            );

            exitConfirmModal.showModal();
        }

        public void ConfirmNewGame()
        {
            EventManager.instance.DispatchEvent(PieceDropper.PAUSE_DROPPER_EVENT, new object());
            restartConfirmModal.SetupModal(() =>
                {
                    // Confirm starts a new game through GameManager; this branch dispatches no
                    // unpause event.
                    gameManager.NewGame();
                },
                () =>
                {
                    EventManager.instance.DispatchEvent(PieceDropper.UNPAUSE_DROPPER_EVENT, new object());
                }
            );

            restartConfirmModal.showModal();
        }

        void OnDestroy()
        {
            GameManager.OnNewGame -= OnNewGame;
            GameManager.OnScoreUpdated -= UpdateScore;
        }
    }
}
