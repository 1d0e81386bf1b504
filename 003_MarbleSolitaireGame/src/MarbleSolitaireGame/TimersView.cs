/*
 * Makes the puzzle timer follow this game's events. The timer starts on the first successful
 * marble move and pauses when the lost popup is shown. It resumes when the player keeps playing.
 * Pausing and resuming only flip the inherited _isPaused flag. Dispose removes all three listeners
 * and stops the timer coroutine if one is running.
 */
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class TimersView : Templates.Games.Puzzle.TimersView
    {
        protected override void Awake()
        {
            Advent.Core.EventManager.instance.AddEventListener(MarbleSolitaireEvents.MarblePieceMovedSuccess, OnStartTimer);
            Advent.Core.EventManager.instance.AddEventListener(MarbleSolitaireEvents.ShowGameLostPopup, OnPauseTimer);
            Advent.Core.EventManager.instance.AddEventListener(MarbleSolitaireEvents.OnKeepPlaying, OnResumeTimer);
        }

        void OnResumeTimer(object e)
        {
            _isPaused = false;
        }

        void OnPauseTimer(object e)
        {
            _isPaused = true;
        }

        protected override void OnStartTimer(object e)
        {
            _timerCo = StartCoroutine(TimerCoroutine());
            // Unsubscribing here keeps later moves from starting extra timer coroutines.
            Advent.Core.EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.MarblePieceMovedSuccess, OnStartTimer);
        }

        public override void Dispose()
        {
            Advent.Core.EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.OnKeepPlaying, OnResumeTimer);
            Advent.Core.EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.ShowGameLostPopup, OnPauseTimer);
            Advent.Core.EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.MarblePieceMovedSuccess, OnStartTimer);
            if (_timerCo != null)
            {
                StopCoroutine(_timerCo);
                _timerCo = null;
            }
        }
    }
}
