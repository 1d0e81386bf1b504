/*
 * Builds a puzzle board from its scene children. Initialize stores the DTO, listens for the
 * hint-toggle event, shows the hint image, then collects slot components and piece components,
 * placing each piece at a random local position. Piece pointer callbacks become EventManager
 * dispatches, and drag end and rotation also become C# events that LogicManager consumes. The
 * board also answers placement queries: the closest paired slot of a piece, and whether all pieces
 * are placed.
 */
using Templates.Whimsy.Games.Puzzle;
using System;
using System.Collections.Generic;

namespace Templates.Whimsy.Games.Puzzle
{
    using UnityEngine;
    using Advent.Core;

    public class BoardManager : BaseMonoBehaviorManager<BoardManagerDTO>
    {
        [SerializeField] protected GameObject _hintImage;
        [SerializeField] protected Transform _puzzlePiecesContainer;
        [SerializeField] protected Transform _boardSlotsContainer;

        /// <summary>
        /// x is the minimum and y the maximum of the random local coordinate given to each piece;
        /// the same holds for _randomXRange.
        /// </summary>
        [SerializeField] private Vector2 _randomYRange;
        [SerializeField] private Vector2 _randomXRange;

        protected List<BoardSlotController> _boardSlots;
        protected List<PuzzlePieceController> _puzzlePieces;

        public event Action<PuzzlePieceController> OnPuzzlePieceDragEnded;
        public event Action<PuzzlePieceController> OnPuzzlePieceRotation;

        /// <summary>
        /// Draws from _randomXRange with the float overload of Random.Range, which includes both
        /// ends, so a range of (-300, 300) can yield any x in it.
        /// </summary>
        protected virtual float GetRandomXPosition(RectTransform rect)
        {
            return UnityEngine.Random.Range(_randomXRange.x, _randomXRange.y);

        }

        protected virtual float GetRandomYPosition(RectTransform rect)
        {
            return UnityEngine.Random.Range(_randomYRange.x, _randomYRange.y);

        }

        public override void Initialize(BoardManagerDTO dto)
        {
            // Set before subscribing and before the pieces are set up, since every piece callback
            // dispatches through _dto.EventManager.
            _dto = dto;

            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
            UpdateHintImageVisibility(true);
            SetupBoardSlots();
            SetupPuzzlePieces();
        }

        /// <summary>
        /// Reads each piece's IsOnFinalPosition flag; a board with no pieces counts as complete.
        /// </summary>
        public virtual bool AreAllPuzzlePiecesPlaced()
        {
            foreach (var puzzlePiece in _puzzlePieces)
            {
                if (!puzzlePiece.IsOnFinalPosition)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves each piece to its first paired slot's world position, so every piece needs at
        /// least one entry in BoardSlotPairs.
        /// </summary>
        public void ResetBoardToStartPosition()
        {
            foreach (var puzzlePiece in _puzzlePieces)
            {
                puzzlePiece.transform.position = puzzlePiece.BoardSlotPairs[0].transform.position;
            }
        }

        /// <summary>
        /// Searches only the piece's own BoardSlotPairs, not all board slots. With no pairs it
        /// returns null and leaves minDistance infinite. On a tie the earlier slot wins, because
        /// only a strictly smaller distance replaces it; for example, pairs 120 and 40 units away
        /// return the second slot and 40.
        /// </summary>
        public virtual BoardSlotController GetClosestBoardSlot(PuzzlePieceController puzzlePiece, out float minDistance)
        {
            BoardSlotController closestBoardSlot = null;
            minDistance = float.PositiveInfinity;
            foreach (var boardSlotPair in puzzlePiece.BoardSlotPairs)
            {

                var distance = Vector3.Distance(puzzlePiece.transform.position, boardSlotPair.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestBoardSlot = boardSlotPair;
                }

            }
            return closestBoardSlot;
        }


        protected virtual void SetupBoardSlots()
        {
            _boardSlots = new List<BoardSlotController>();
            // Every child should have a BoardSlotController; a child without one adds null to the
            // list.
            for (int i = 0; i < _boardSlotsContainer.childCount; i++)
            {
                var boardSlot = _boardSlotsContainer.GetChild(i).GetComponent<BoardSlotController>();
                _boardSlots.Add(boardSlot);
            }
        }

        protected virtual void SetupPuzzlePieces()
        {
            _puzzlePieces = new List<PuzzlePieceController>();
            for (int i = 0; i < _puzzlePiecesContainer.childCount; i++)
            {
                var puzzlePiece = _puzzlePiecesContainer.GetChild(i).GetComponent<PuzzlePieceController>();
                _puzzlePieces.Add(puzzlePiece);
                puzzlePiece.OnPuzzlePieceDragStarted += OnPuzzlePieceDragStartedCallback;
                puzzlePiece.OnPuzzlePieceDragEnded += OnPuzzlePieceDragEndedCallback;
                puzzlePiece.OnPuzzlePieceHoverStarted += OnPuzzlePieceHoverStartedCallback;
                puzzlePiece.OnPuzzlePieceHoverEnded += OnPuzzlePieceHoverEndedCallback;
                puzzlePiece.OnPuzzlePieceRotation += OnPuzzlePieceRotationCallback;

                // X and Y come from the random ranges and z is 0. Initialize applies them as a
                // local position relative to the pieces container.
                var rect = puzzlePiece.GetComponent<RectTransform>();
                var position = new Vector3(GetRandomXPosition(rect), GetRandomYPosition(rect), 0);

                puzzlePiece.Initialize(position);
            }
        }

        protected virtual void OnPuzzlePieceRotationCallback(PuzzlePieceController puzzlePiece)
        {
            // EventManager listeners hear of the rotation before direct C# subscribers do.
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceRotation);
            OnPuzzlePieceRotation?.Invoke(puzzlePiece);
        }

        protected virtual void OnPuzzlePieceDragStartedCallback(PuzzlePieceController puzzlePiece)
        {
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragStarted);
        }

        protected virtual void OnPuzzlePieceDragEndedCallback(PuzzlePieceController puzzlePiece)
        {
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragEnded);
            // LogicManager subscribes to this event to try to snap the piece into a slot.
            OnPuzzlePieceDragEnded?.Invoke(puzzlePiece);
        }

        protected virtual void OnPuzzlePieceHoverStartedCallback(PuzzlePieceController puzzlePiece)
        {

        }

        protected virtual void OnPuzzlePieceHoverEndedCallback(PuzzlePieceController puzzlePiece)
        {

        }

        protected virtual void OnShowHintImage(object e)
        {
            // Each ShowHintImage event flips the hint image's own active flag.
            UpdateHintImageVisibility(!_hintImage.activeSelf);
        }
        protected virtual void UpdateHintImageVisibility(bool isVisible)
        {
            _hintImage.SetActive(isVisible);
        }

        public override void Dispose()
        {
            // Relies on Initialize having already set _dto.
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
        }
    }
}
