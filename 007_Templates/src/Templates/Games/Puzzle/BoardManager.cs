/*
 * Sets up one puzzle board from its child objects. Slots come from one container and pieces from
 * another, and each piece is placed at a random local position with its drag and hover events
 * subscribed. Initialize registers a hint-image toggle on the shared EventManager, shows the hint,
 * and then builds the slots and the pieces; Dispose removes that listener. When a piece is
 * dropped, the board broadcasts a global event and then raises OnPuzzlePieceDragEnded, which
 * LogicManager uses to snap pieces into slots.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class BoardManager : BaseMonoBehaviorManager<BoardManagerDTO>
    {
        [SerializeField] protected GameObject _hintImage;
        [SerializeField] protected Transform _puzzlePiecesContainer;
        [SerializeField] protected Transform _boardSlotsContainer;
        /// <summary>
        /// Min and max for the random starting Y, applied as a local coordinate inside the piece
        /// container.
        /// </summary>
        [SerializeField] private Vector2 _randomYRange;
        /// <summary>
        /// Min and max for the random starting X, in the same local space.
        /// </summary>
        [SerializeField] private Vector2 _randomXRange;
        
        /// <summary>
        /// Raised once per drop, after the global PuzzlePieceDragEnded event.
        /// </summary>
        public event Action<PuzzlePieceController> OnPuzzlePieceDragEnded;

        protected List<BoardSlotController> _boardSlots;
        protected List<PuzzlePieceController> _puzzlePieces;

        /// <summary>
        /// Random.Range with floats includes both ends, so for a range of (-300, 300) a piece can
        /// start anywhere from -300 to 300 on X.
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
            _dto = dto;
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);

            // The hint starts visible on every new board.
            UpdateHintImageVisibility(true);
            SetupBoardSlots();
            SetupPuzzlePieces();
        }

        /// <summary>
        /// Stops at the first unplaced piece. An empty piece list counts as all placed.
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
        /// Only the piece's own BoardSlotPairs are checked, measured in world space. The strict
        /// less-than keeps the earlier slot on a tie. With pairs at 50 and 120 units it returns the
        /// first one with minDistance 50; with no pairs it returns null and positive infinity.
        /// </summary>
        public virtual BoardSlotController GetClosestBoardSlot(PuzzlePieceController puzzlePiece, out float minDistance)
        {
            BoardSlotController closestBoardSlot = null;
            minDistance = float.PositiveInfinity;

            foreach (var boardSlot in puzzlePiece.BoardSlotPairs)
            {
                float currentBoardSlotDistance =
                    Vector3.Distance(puzzlePiece.transform.position, boardSlot.transform.position);

                if (currentBoardSlotDistance < minDistance)
                {
                    minDistance = currentBoardSlotDistance;
                    closestBoardSlot = boardSlot;
                }
            }

            return closestBoardSlot;
        }

        /// <summary>
        /// Takes every direct child in order, and a child without a BoardSlotController adds a null
        /// entry.
        /// </summary>
        protected virtual void SetupBoardSlots()
        {
            _boardSlots = new List<BoardSlotController>();

            for (int i = 0; i < _boardSlotsContainer.childCount; i++)
            {
                BoardSlotController boardSlot = _boardSlotsContainer.GetChild(i).GetComponent<BoardSlotController>();
                _boardSlots.Add(boardSlot);
            }
        }

        protected virtual void SetupPuzzlePieces()
        {
            _puzzlePieces = new List<PuzzlePieceController>();

            // Every direct child is treated as a piece and must carry a PuzzlePieceController.
            for (int i = 0; i < _puzzlePiecesContainer.childCount; i++)
            {
                PuzzlePieceController puzzlePiece =
                    _puzzlePiecesContainer.GetChild(i).GetComponent<PuzzlePieceController>();
                _puzzlePieces.Add(puzzlePiece);
                puzzlePiece.OnPuzzlePieceDragStarted += OnPuzzlePieceDragStartedCallback;
                puzzlePiece.OnPuzzlePieceDragEnded += OnPuzzlePieceDragEndedCallback;
                puzzlePiece.OnPuzzlePieceHoverStarted += OnPuzzlePieceHoverStartedCallback;
                puzzlePiece.OnPuzzlePieceHoverEnded += OnPuzzlePieceHoverEndedCallback;
                RectTransform puzzlePieceRect = puzzlePiece.GetComponent<RectTransform>();
                // X and Y are random and Z is zero. Initialize applies this as a local position.
                Vector3 initialPosition =
                    new Vector3(GetRandomXPosition(puzzlePieceRect), GetRandomYPosition(puzzlePieceRect), 0);
                puzzlePiece.Initialize(initialPosition);
            }
        }

        protected virtual void OnPuzzlePieceDragStartedCallback(PuzzlePieceController puzzlePiece)
        {
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragStarted, null);
        }

        /// <summary>
        /// Global listeners hear the drop before LogicManager can place the piece or end the game.
        /// </summary>
        protected virtual void OnPuzzlePieceDragEndedCallback(PuzzlePieceController puzzlePiece)
        {
            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragEnded, null);

            OnPuzzlePieceDragEnded?.Invoke(puzzlePiece);
        }

        protected virtual void OnPuzzlePieceHoverStartedCallback(PuzzlePieceController puzzlePiece)
        {
        }

        protected virtual void OnPuzzlePieceHoverEndedCallback(PuzzlePieceController puzzlePiece)
        {
        }

        /// <summary>
        /// The payload is ignored, and each event flips the current visibility.
        /// </summary>
        protected virtual void OnShowHintImage(object data)
        {
            UpdateHintImageVisibility(!_hintImage.activeSelf);
        }

        protected virtual void UpdateHintImageVisibility(bool isVisible)
        {
            _hintImage.SetActive(isVisible);
        }

        /// <summary>
        /// Reads _dto, so it relies on Initialize having run. It runs both when PlayableState exits
        /// and from OnDestroy.
        /// </summary>
        public override void Dispose()
        {
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
        }
    }

    /// <summary>
    /// Runtime references filled in by PlayableState before it calls Initialize.
    /// </summary>
    public class BoardManagerDTO
    {
        [NonSerialized] public EventManager EventManager;
        [NonSerialized] public GameTypeAssetsDTO GameTypeSelected;
    }
}
