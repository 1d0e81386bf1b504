/*
 * String keys for EventManager events shared by the puzzle's states, UI and timers; a name and its
 * value can differ, as with ToggleSnappable.
 */
namespace Templates.Whimsy.Games.Puzzle
{
	public static class TemplatePuzzleEvents
	{
		/// <summary>
		/// ShowGameSelectPopup carries a GameTypeSelectPopupDTO and ShowGameFinishedPopup a
		/// GameEndPopupDTO, as UIManager casts them.
		/// </summary>
		public static string ShowGameSelectPopup = "TemplatePuzzleEvents.ShowGameSelectPopup";
		public static string ShowGameFinishedPopup = "TemplatePuzzleEvents.ShowGameFinishedPopup";
		public static string ShowGameOptionsPopup = "TemplatePuzzleEvents.ShowGameOptionsPopup";
		
		/// <summary>
		/// PlayStateStarted carries the selected GameTypeAssetsDTO; PlayStateEnded is sent with
		/// null.
		/// </summary>
		public static string PlayStateStarted = "TemplatePuzzleEvents.PlayStateStarted";
		public static string PlayStateEnded = "TemplatePuzzleEvents.PlayStateEnded";
		
		public static string ShowHintImage = "TemplatePuzzleEvents.ShowHintImage";
		public static string FlashHintImage = "TemplatePuzzleEvents.FlashHintImage";
		public static string ToggleSnappable = "TemplatePuzzleEvents.ToggleSnap";
		public static string PuzzlePieceDragStarted = "TemplatePuzzleEvents.PuzzlePieceDragStarted";
		public static string PuzzlePieceDragEnded = "TemplatePuzzleEvents.PuzzlePieceDragEnded";
		public static string PuzzlePieceRotation = "TemplatePuzzleEvents.PuzzlePieceRotation";
		public static string PlaySoundClip = "TemplatePuzzleEvents.PlaySoundClip";
	}
}
