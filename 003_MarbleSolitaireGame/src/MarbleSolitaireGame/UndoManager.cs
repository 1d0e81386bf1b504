/*
 * Keeps a last-in, first-out history of jumps and replays the newest one on request. LogicManager
 * saves each successful jump. An UndoLastMove event pops the newest entry and passes it to
 * OnUndoSuccess, and an empty history ignores the request. The event listener is added in the
 * constructor and removed only by Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class UndoManager
    {
        public event Action<UndoMoveDTO> OnUndoSuccess;

        private EventManager _eventManager;
        private Stack<UndoMoveDTO> _undoMovesStack;

        public UndoManager(EventManager eventManager) 
        {
            _eventManager = eventManager;
            _undoMovesStack = new Stack<UndoMoveDTO>();
            _eventManager.AddEventListener(MarbleSolitaireEvents.UndoLastMove, OnUndoLastMove);
        }

        /// <summary>
        /// Stores slot coordinates rather than slot objects, plus a reference to the marble in the
        /// taken slot at the time of the call.
        /// </summary>
        public void SaveLastMove(BoardSlotController from, BoardSlotController to, BoardSlotController taken)
        {
            var move = new UndoMoveDTO(from.GetSlotPosition, to.GetSlotPosition, taken.GetSlotPosition, taken.GetAssignedMarble);

            _undoMovesStack.Push(move);
        }

		public void Dispose()
		{
			_eventManager.RemoveEventListener(MarbleSolitaireEvents.UndoLastMove, OnUndoLastMove);
		}

        private void OnUndoLastMove(object e)
        {
            if (_undoMovesStack.Count == 0) { return; }
            var undo = _undoMovesStack.Pop();
            OnUndoSuccess?.Invoke(undo);
        }
	}

    /// <summary>
    /// The coordinates are held by value, while Marble refers to the same MarbleController
    /// component that was in the taken slot.
    /// </summary>
    public struct UndoMoveDTO
    {
        public BoardCoords From;
        public BoardCoords To;
        public BoardCoords Taken;

        public MarbleController Marble;

        public UndoMoveDTO(BoardCoords from, BoardCoords to, BoardCoords taken, MarbleController marble)
        {
            From = from;
            To = to;
            Taken = taken;

            Marble = marble;
        }
	}
}
