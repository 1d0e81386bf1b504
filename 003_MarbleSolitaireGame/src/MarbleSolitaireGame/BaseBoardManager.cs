using System;
using System.Collections.Generic;
using UnityEngine;

namespace MarbleSolitaireGame
{
    /// <summary>
    /// The board prefab of one board type. Initialize lays out a square grid of slots in the board's
    /// shape with a marble on every hole but the middle one; slot presses are passed on to the
    /// logic, which asks the board to move, capture and put back marbles. Captured marbles are laid
    /// along the discard circle around the board.
    /// </summary>
    public class BaseBoardManager : MonoBehaviour
    {
        [SerializeField] private BoardType _boardType;
        [SerializeField] private BoardSlotController _slotPrefab;
        [SerializeField] private MarbleController _marblePrefab;
        [SerializeField] private Sprite _marbleSprite;
        [SerializeField] private Vector2 _marbleSize = new Vector2(90f, 90f);
        [SerializeField] private float _slotSpacing = 100f;
        [SerializeField] private RectTransform _slotsContainer;
        [SerializeField] private RectTransform _marblesContainer;
        [SerializeField] private CircleDiscardPileDTO _discardPile = new CircleDiscardPileDTO();

        public event Action<BoardSlotController> OnBoardSlotPressed;

        private readonly Dictionary<BoardCoords, BoardSlotController> _slots = new Dictionary<BoardCoords, BoardSlotController>();
        private readonly List<MarbleController> _discardedMarbles = new List<MarbleController>();

        public BoardType BoardType => _boardType;

        public BoardStatus GetBoardStatus
        {
            get
            {
                var busySlots = new List<BoardCoords>();
                foreach (var slot in _slots.Values)
                {
                    if (!slot.IsFree)
                    {
                        busySlots.Add(slot.GetSlotPosition);
                    }
                }

                return new BoardStatus(busySlots);
            }
        }

        public void Initialize()
        {
            int size = GetBoardSize();
            float middle = (size - 1) / 2f;
            // The circle of captured marbles is centred on the board's middle, the marbles
            // container's origin.
            _discardPile.Center = Vector2.zero;

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    var coords = new BoardCoords(x, y);
                    BoardSlotType slotType = GetSlotType(x, y, size);

                    BoardSlotController slot = Instantiate(_slotPrefab, _slotsContainer);
                    ((RectTransform)slot.transform).anchoredPosition = new Vector2((x - middle) * _slotSpacing, (middle - y) * _slotSpacing);
                    slot.Initialize(coords, slotType, OnSlotPressed);
                    _slots[coords] = slot;

                    if (slotType == BoardSlotType.Normal)
                    {
                        MarbleController marble = Instantiate(_marblePrefab, _marblesContainer);
                        marble.Initialize(_marbleSprite, _marbleSize);
                        slot.AssignMarble(marble);
                    }
                }
            }
        }

        /// <summary>
        /// Normal is the 33-hole cross on a 7x7 grid, Diamond the 41-hole diamond on a 9x9 grid.
        /// </summary>
        private int GetBoardSize()
        {
            return _boardType == BoardType.Diamond ? 9 : 7;
        }

        /// <summary>
        /// Holes outside the shape are Blocked; the middle hole is Special, the one left empty at
        /// the start.
        /// </summary>
        private BoardSlotType GetSlotType(int x, int y, int size)
        {
            int middle = size / 2;
            if (x == middle && y == middle)
            {
                return BoardSlotType.Special;
            }

            bool inShape = _boardType == BoardType.Diamond
                ? Mathf.Abs(x - middle) + Mathf.Abs(y - middle) <= middle
                : Mathf.Abs(x - middle) <= 1 || Mathf.Abs(y - middle) <= 1;

            return inShape ? BoardSlotType.Normal : BoardSlotType.Blocked;
        }

        private void OnSlotPressed(BoardSlotController slot)
        {
            OnBoardSlotPressed?.Invoke(slot);
        }

        public bool TryGetBoardSlot(BoardCoords coords, out BoardSlotController slot)
        {
            return _slots.TryGetValue(coords, out slot);
        }

        public void MarbleMoveFailed(BoardSlotController from, BoardSlotController to)
        {
            from.GetAssignedMarble.DraggingFailed();
        }

        /// <summary>
        /// The marble jumps from one slot to the other, and the jumped marble goes to the discard
        /// pile.
        /// </summary>
        public void MarbleMoveSuccess(BoardSlotController from, BoardSlotController to, BoardSlotController taken)
        {
            MarbleController marble = from.GetAssignedMarble;
            from.AssignMarble(null);
            marble.UpdateDragging(false);
            to.AssignMarble(marble);

            MarbleController takenMarble = taken.GetAssignedMarble;
            taken.AssignMarble(null);
            DiscardMarble(takenMarble);
        }

        /// <summary>
        /// Moves the marble back from the landing slot and puts the captured one back on its slot.
        /// Undo takes the last move first, so that marble is always the last one on the pile.
        /// </summary>
        public void ProcessUndoMove(BoardSlotController from, BoardSlotController to, BoardSlotController taken, MarbleController marble)
        {
            MarbleController movedMarble = to.GetAssignedMarble;
            to.AssignMarble(null);
            // Set down again as on a drop, which also ends a drop animation still running.
            movedMarble.UpdateDragging(false);
            from.AssignMarble(movedMarble);

            _discardedMarbles.Remove(marble);
            marble.ResetRotation();
            taken.AssignMarble(marble);
        }

        /// <summary>
        /// Each captured marble sits MarbleAngle degrees further along the circle from AngleStart
        /// (-90, below the board), going left or right, turned to follow the circle.
        /// </summary>
        private void DiscardMarble(MarbleController marble)
        {
            float side = _discardPile.MovingDirection == CircleDiscardPileDTO.MovingDirectionType.Left ? -1f : 1f;
            float angle = _discardPile.AngleStart + side * _discardedMarbles.Count * _discardPile.MarbleAngle;
            float radians = angle * Mathf.Deg2Rad;
            _discardedMarbles.Add(marble);

            marble.UpdateMarbleAnchoredPosition(_discardPile.Center + new Vector2(Mathf.Cos(radians), Mathf.Sin(radians)) * _discardPile.Radius);
            marble.UpdateMarbleRotation(new Vector3(0f, 0f, angle - _discardPile.AngleStart));
        }

        /// <summary>
        /// The board stays on screen but no longer passes presses on.
        /// </summary>
        public void Dispose()
        {
            OnBoardSlotPressed = null;
        }
    }
}
