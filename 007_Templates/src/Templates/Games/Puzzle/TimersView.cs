/*
 * Tracks elapsed whole seconds for one puzzle round and a per-game-type best time kept in
 * PlayerPrefs. Initialize loads the best time and shows both labels; the first
 * PuzzlePieceDragStarted event starts a one-second tick coroutine, and PlayStateEnded saves a new
 * best if the round was faster, then unsubscribes and stops the tick. The BestTime and CurrentTime
 * properties give mm:ss strings for the end popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;
using TMPro;

namespace Templates.Games.Puzzle
{
    public class TimersView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _bestTimeTxt;
        [SerializeField] private TextMeshProUGUI _currentTimeTxt;

        protected int _bestTime;
        protected int _currentTime;
        protected Coroutine _timerCo;
        protected string _gamePrefKey;
        protected string _gameTypeName;
        protected bool _isPaused;

        /// <summary>
        /// Example: pref key "Puzzle" and game type "Animals" give "Puzzle_Animals", so each game
        /// type keeps its own record.
        /// </summary>
        protected string GetPrefKey()
        {
            return string.Format("{0}_{1}", _gamePrefKey, _gameTypeName);
        }

        public string BestTime
        {
            get { return GetTimerMask(_bestTime); }
        }

        public string CurrentTime
        {
            get { return GetTimerMask(_currentTime); }
        }

        protected virtual void Awake()
        {
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
        }

        protected virtual void OnStartTimer(object e)
        {
            _timerCo = StartCoroutine(TimerCoroutine());
            // Unsubscribing right away means later drags do not start more coroutines.
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
        }

        public virtual void Initialize(string gamePrefKey, string gameTypeName)
        {
            _gamePrefKey = gamePrefKey;
            _gameTypeName = gameTypeName;

            // PlayerPrefs.GetInt returns 0 when the key is absent, and 0 is read as no record yet.
            _bestTime = PlayerPrefs.GetInt(GetPrefKey());

            if (_bestTimeTxt != null)
            {
                _bestTimeTxt.text = GetTimerMask(_bestTime);
            }

            _currentTimeTxt.text = GetTimerMask(_currentTime);
        }

        public virtual void OnGameEnded(object e)
        {
            // A best time of 0 counts as no record, so the first finished round is always stored.
            if (_bestTime == 0 || _currentTime < _bestTime)
            {
                PlayerPrefs.SetInt(GetPrefKey(), _currentTime);
                this._bestTime = _currentTime;
            }

            Dispose();
        }

        public virtual void Dispose()
        {
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);

            
            if (_timerCo != null)
            {
                StopCoroutine(_timerCo);
                _timerCo = null;
            }
        }

        protected virtual IEnumerator TimerCoroutine()
        {
            while (true)
            {
                // Whole seconds only: the first increment happens one second after the first drag.
                yield return new WaitForSeconds(1);

                if (!this._isPaused)
                {
                    _currentTime++;
                    _currentTimeTxt.text = GetTimerMask(_currentTime);
                }
            }
        }

        protected virtual string GetTimerMask(int time)
        {
            // Example: 75 seconds gives 1 minute and 15 seconds, shown as "01:15"; 3600 gives
            // "60:00".
            var minutes = time / 60;
            var seconds = time % 60;

            return "" + (minutes < 10 ? $"0{minutes}" : minutes) + ":" + (seconds < 10 ? $"0{seconds}" : seconds);
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }
    }
}
