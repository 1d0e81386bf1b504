/*
 * Puzzle timer display: counts whole seconds from the first piece drag and, when play ends, saves
 * the count to PlayerPrefs if it beats the stored best for this game type. Both values show as
 * mm:ss.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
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

		protected string GetPrefKey()
		{
			// For prefix "P" and type "A" the key is "P_A".
			return $"{_gamePrefKey}_{_gameTypeName}";
		}

		public string BestTime => GetTimerMask(_bestTime);
		public string CurrentTime => GetTimerMask(_currentTime);

		protected virtual void Awake()
		{
			Advent.Core.EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
			Advent.Core.EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
		}

		protected virtual void OnStartTimer(object e)
		{
			_timerCo = StartCoroutine(TimerCoroutine());
			// Removing the listener after the first drag keeps later drags from starting extra
			// coroutines.
			Advent.Core.EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
		}
		
		public virtual void Initialize(string gamePrefKey, string gameTypeName)
		{
			_gamePrefKey = gamePrefKey;
			_gameTypeName = gameTypeName;
			// PlayerPrefs.GetInt returns 0 for a missing key, so 0 means no best time yet.
			_bestTime = PlayerPrefs.GetInt(GetPrefKey());
			
			if (_bestTimeTxt != null)
			{
				_bestTimeTxt.text = GetTimerMask(_bestTime); 
			}

			_currentTimeTxt.text = GetTimerMask(_currentTime);
		}

		public virtual void OnGameEnded(object e)
		{
			// A zero best counts as unset, so the first finished game always saves; otherwise only
			// a strictly lower time replaces it.
			if (_bestTime == 0 || _currentTime < _bestTime)
			{
				PlayerPrefs.SetInt(GetPrefKey(), _currentTime);
				_bestTime = _currentTime;
			}
			
			Dispose();
		}
		
		public virtual void Dispose()
		{
			Advent.Core.EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
			Advent.Core.EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
			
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
				// Ticks once per second; while paused the wait continues but the count holds.
				yield return new WaitForSeconds(1);

				if (_isPaused)
					continue;
				
				_currentTime++;
				_currentTimeTxt.text = GetTimerMask(_currentTime);
			}
		}

		protected virtual string GetTimerMask(int time)
		{
			// E.g. 125 gives 02:05; 3725 gives 62:05, as minutes are not wrapped into hours.
			int minutes = time / 60;
			int seconds = time % 60;
			return $"{(minutes < 10 ? $"0{minutes}" : minutes.ToString())}:{(seconds < 10 ? $"0{seconds}" : seconds.ToString())}";
		}

		protected virtual void OnDestroy()
		{
			Dispose();
		}
	}
}
