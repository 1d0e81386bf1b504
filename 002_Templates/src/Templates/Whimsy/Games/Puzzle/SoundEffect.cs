/*
 * Sound effects for puzzle play, from clicks and card moves to hints.
 */
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    public enum SoundEffect
	{
		Click,
		Deal,
		MoveCard,
		Shuffle,
		Win,
		Loss,
		Undo,
		Redo,
		MoveCardFail,
		NewGame,
		Hint,
	}
}
