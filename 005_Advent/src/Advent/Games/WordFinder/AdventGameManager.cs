/*
 * Runs the word finder game with an easy and a hard level, chosen from a difficulty stored in
 * PlayerPrefs under DifficultyKey (1 is hard, anything else easy). Start syncs the onboarding and
 * options toggles to the stored value. Choosing a new onboarding toggle writes the preference and
 * restarts through StartGame, which rereads it. After the base setup, Awake routes letter and line
 * events to the sound manager.
 */
using Advent.Core;
using DTT.MiniGame.WordFinder;
using UnityEngine;
using UnityEngine.UI;
using Advent.UI;
using DTT.MiniGame.WordFinder.Utility.Helpers;

namespace Advent.Games.WordFinder
{
    public class AdventGameManager : WordFinderManager
    {
        #region Inspector Attributes
        [Header("Difficulty Options")]
        [SerializeField] private WordFinderLevel easyLevel;
        [SerializeField] private WordFinderLevel hardLevel;
        
        public SFXManager sfxManager;

        public Toggle OnboardingEasyToggle;
        public Toggle OnboardingHardToggle;
        public Toggle OptionsEasyToggle;
        public Toggle OptonsHardToggle;

        public AdventTimerUI adventTimer;
        #endregion
        
        #region Properties

        private bool isHardDifficulty;
        public bool IsHardDifficulty => isHardDifficulty;
        public const string DifficultyKey = "WordFinder_Difficulty";

        #endregion

        #region Private Fields

        private bool analyticsCallAlreadySubscribed = false;
        
        #endregion

        #region Public Overrides

        public override void Awake()
        {
            base.Awake();
            _eventHandler.OnDeselectLetter += sfxManager.OnDeselectLetter;
            LineDrawer.OnLetterSound += sfxManager.OnLetterSelection;
            LineDrawer.OnCompleteSFX += sfxManager.OnCompleteSFX;
        }

        private void OnDestroy()
        {
            _eventHandler.OnDeselectLetter -= sfxManager.OnDeselectLetter;
        }

        private void Start()
        {
            SetDifficultyToggles();
        }

        public void SetDifficultyToggles()
        {
            // A missing key falls back to 0, so a first run starts on easy.
            isHardDifficulty = PlayerPrefs.GetInt(DifficultyKey, 0) == 1 ? true : false;
            
            // SetIsOnWithoutNotify sets the toggles without firing onValueChanged, so loading the
            // stored state does not run ToggleValueChanged and restart the game.
            OnboardingEasyToggle.SetIsOnWithoutNotify(!isHardDifficulty);
            OptionsEasyToggle.SetIsOnWithoutNotify(!isHardDifficulty);
            
            OnboardingHardToggle.SetIsOnWithoutNotify(isHardDifficulty);
            OptonsHardToggle.SetIsOnWithoutNotify(isHardDifficulty);
            
            // Only the onboarding toggles get listeners here; the options pair is kept in step
            // from ToggleValueChanged. Each call of this method adds another listener.
            OnboardingEasyToggle.onValueChanged.AddListener(a => ToggleValueChanged(OnboardingEasyToggle, false));
            OnboardingHardToggle.onValueChanged.AddListener(a => ToggleValueChanged(OnboardingHardToggle, true));
        }

        private void ToggleValueChanged(Toggle toggle, bool isHardDifficulty)
        {
            // Switching toggles fires onValueChanged both on the one turned off and on the one
            // turned on. Only the one turning on is handled, and picking the current difficulty
            // again changes nothing.
            if (!toggle.isOn) return;
            if (isHardDifficulty == IsHardDifficulty) return;
            
            PlayerPrefs.SetInt(DifficultyKey, isHardDifficulty ? 1 : 0);
            OptionsEasyToggle.SetIsOnWithoutNotify(!isHardDifficulty);
            OptonsHardToggle.SetIsOnWithoutNotify(isHardDifficulty);
            StartGame();
        }

        /// <summary>
        /// Only writes the preference, which the next StartGame reads; for example,
        /// SetGameMode(false) stores 1 and the next start loads hardLevel.
        /// </summary>
        public void SetGameMode(bool easy)
        {
            if(easy)
            {
                PlayerPrefs.SetInt(DifficultyKey, 0);
            }
            else
            {
                PlayerPrefs.SetInt(DifficultyKey, 1);
            }

        }
        
        public override void StartGame()
        {
            isHardDifficulty = PlayerPrefs.GetInt(DifficultyKey, 0) == 1 ? true : false;
            
            if (isHardDifficulty)
            {
                base.StartGame(hardLevel);
            }
            else
            {
                base.StartGame(easyLevel);
            }

            // StartGame runs again on each difficulty change, and the flag keeps LogWinAnalytics
            // subscribed to Finished once rather than once per restart.
            if (!analyticsCallAlreadySubscribed)
            {
                Finished += LogWinAnalytics;
                analyticsCallAlreadySubscribed = true;
            }

            adventTimer.Restart();
        }

        #endregion
        
        #region Private Methods
        private void LogWinAnalytics()
        {
        }
        #endregion

    }
}
