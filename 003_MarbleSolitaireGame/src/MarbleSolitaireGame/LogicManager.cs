/*
 * Concrete rules for the game: a marble moves with two presses, where the first press on an
 * occupied slot picks it up and the second press on a target attempts a jump using the vertical
 * and horizontal patterns. A successful jump is recorded for undo, applied by the board manager
 * and followed by an end-of-game check. A failed jump is reported to the board manager. Either
 * way, dragging ends with a click sound. Undo results from UndoManager are turned back into slots
 * and handed to the board manager.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using Templates.Games;
using Templates.Games.Puzzle;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class LogicManager : BaseLogicManager
    {
        /// <summary>
        /// Thresholds for the end conditions: win at one marble or fewer, lose when no legal jump
        /// remains. These are field initializers, so they are set before the base constructor runs.
        /// </summary>
        private int _winCondition_marblesLeft = 1;
        private int _loseCondition_movesLeft = 0;

        private GameWonCondition _winCondition;
        private GameLostCondition _loseCondition;

        protected override BaseEndGameCondition<BoardStatus> WinCondition => _winCondition;
        protected override BaseEndGameCondition<BoardStatus> LoseCondition => _loseCondition;

        protected override List<BaseMovementLogic> AvailableMoves { get; } = new()
        {
            new VerticalMovementLogic(),
            new HorizontalMovementLogic()
        };

        private bool _isDragging => DraggingSlot != null;

        public LogicManager(BaseLogicManagerDTO dto) : base(dto)
        {
            _winCondition = new GameWonCondition(_winCondition_marblesLeft);
            _loseCondition = new GameLostCondition(_loseCondition_movesLeft, this);
        }

        public override void Initialize()
        {
            base.Initialize();

            _dto.UndoManager.OnUndoSuccess += OnUndoSuccessCallback;
        }

        /// <summary>
        /// With nothing picked up, a press on a free slot is ignored. While dragging, any press
        /// attempts a move to the pressed slot and then clears the selection, whether the move
        /// succeeds or fails.
        /// </summary>
        protected override void OnBoardSlotPressedCallback(BoardSlotController targetSlot)
        {
            if (!_isDragging && CanDragFromSlot(targetSlot))
            {
                StartMarbleDragging(targetSlot);
                return;
            }

            if (_isDragging)
            {
                StopMarbleDragging(targetSlot);
            }
        }

        private void StartMarbleDragging(BoardSlotController targetSlot)
        {
            DraggingSlot = targetSlot;
            DraggingSlot.GetAssignedMarble.UpdateDragging(isDragging: true);
        }

        private void StopMarbleDragging(BoardSlotController targetSlot)
        {
            if (CanMoveToSlot(targetSlot) && HasAnyMovesAvailable(DraggingSlot.GetSlotPosition, targetSlot.GetSlotPosition, out var takenSlot))
            {
                MarbleMoveSuccess(DraggingSlot, targetSlot, takenSlot);
            }
            else
            {
                MarbleMoveFailed(DraggingSlot, targetSlot);
            }
        }

        private void MarbleMoveFailed(BoardSlotController from, BoardSlotController to)
        {
            _dto.BoardManager.MarbleMoveFailed(from, to);
            EndMarbleDragging();
        }

        private void MarbleMoveSuccess(BoardSlotController from, BoardSlotController to, BoardSlotController takenBoardSlot)
        {
            EventManager.instance.DispatchEvent(MarbleSolitaireEvents.MarblePieceMovedSuccess);

            // The taken slot's marble is read here, so the move is recorded before the board
            // manager acts on it.
            _dto.UndoManager.SaveLastMove(from, to, takenBoardSlot);

            _dto.BoardManager.MarbleMoveSuccess(from, to, takenBoardSlot);

            EndMarbleDragging();
            // Dragging is cleared before the check so that game-end handlers see no selected slot.
            CheckGameStatus();
        }

        private void OnUndoSuccessCallback(UndoMoveDTO undo) 
        {
            // If any of the three coordinates no longer resolves to a slot, the undo is dropped
            // silently. The entry has already been popped from the stack.
            if (!_dto.BoardManager.TryGetBoardSlot(undo.From, out var fromSlot)) { return; }
            if (!_dto.BoardManager.TryGetBoardSlot(undo.To, out var toSlot)) { return; }
            if (!_dto.BoardManager.TryGetBoardSlot(undo.Taken, out var takenSlot)) { return; }
            _dto.BoardManager.ProcessUndoMove(fromSlot, toSlot, takenSlot, undo.Marble);
        }

        private void EndMarbleDragging()
        {
            PlayRandomMarbleClickSound();

            DraggingSlot = null;
        }

        private void PlayRandomMarbleClickSound()
        {
            // Next(0, 3) returns 0, 1 or 2, so the clip name is marble_click0, marble_click1 or
            // marble_click2.
            int randomMarbleClick = new System.Random().Next(0, 3);
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PlaySoundClip, "marble_click" + randomMarbleClick);
        }

        public override void Dispose()
        {
            // Removed before base.Dispose clears _dto.
            _dto.UndoManager.OnUndoSuccess -= OnUndoSuccessCallback;

            base.Dispose();
            _winCondition = null;
            _loseCondition = null;
        }
    }
}
