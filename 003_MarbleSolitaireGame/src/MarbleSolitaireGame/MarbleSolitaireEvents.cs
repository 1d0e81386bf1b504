/*
 * Event name keys for the EventManager, each built as "MarbleSolitaireEvents." plus the field
 * name, so renaming a field changes the key that dispatchers and listeners must share.
 */
using Templates.Games;

namespace MarbleSolitaireGame
{
    public static class MarbleSolitaireEvents
    {
        public static string ShowGameWonPopup = nameof(MarbleSolitaireEvents) + "." + nameof(ShowGameWonPopup);
        public static string ShowGameLostPopup = nameof(MarbleSolitaireEvents) + "." + nameof(ShowGameLostPopup);
        public static string OnKeepPlaying = nameof(MarbleSolitaireEvents) + "." + nameof(OnKeepPlaying);
        public static string MarblePieceMovedSuccess = nameof(MarbleSolitaireEvents) + "." + nameof(MarblePieceMovedSuccess);
        public static string PlayableStateStarted = nameof(MarbleSolitaireEvents) + "." + nameof(PlayableStateStarted);
        /// <summary>
        /// Dispatching this pops the newest move in UndoManager; nothing happens when its stack is
        /// empty.
        /// </summary>
        public static string UndoLastMove = nameof(MarbleSolitaireEvents) + "." + nameof(UndoLastMove);
        public static string GameModeSelected = nameof(MarbleSolitaireEvents) + "." + nameof(GameModeSelected);
        /// <summary>
        /// MarbleController listens for this to end an active drag.
        /// </summary>
        public static string OnPointerUp = nameof(MarbleSolitaireEvents) + "." + nameof(OnPointerUp);
    }
}
