/*
 * Event name strings for EventManager; dispatcher and listener must use the same string, and each
 * value carries the class name as a prefix.
 */
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public static class TemplatePuzzleEvents
    {
        public static string ShowGameSelectPopup = "TemplatePuzzleEvents.ShowGameSelectPopup";
        public static string ShowGameFinishedPopup = "TemplatePuzzleEvents.ShowGameFinishedPopup";

        /// <summary>
        /// TimersView reacts to PlayStateEnded and PuzzlePieceDragStarted; UIManager reacts to
        /// PlayStateStarted and both popup events.
        /// </summary>
        public static string PlayStateStarted = "TemplatePuzzleEvents.PlayStateStarted";
        public static string PlayStateEnded = "TemplatePuzzleEvents.PlayStateEnded";
        public static string ShowHintImage = "TemplatePuzzleEvents.ShowHintImage";

        public static string PuzzlePieceDragStarted = "TemplatePuzzleEvents.PuzzlePieceDragStarted";
        public static string PuzzlePieceDragEnded = "TemplatePuzzleEvents.PuzzlePieceDragEnded";
        public static string PlaySoundClip = "TemplatePuzzleEvents.PlaySoundClip";
    }
}
