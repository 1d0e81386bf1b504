/*
 * Lets a UI piece be dragged with the pointer until it is snapped into a slot. Pointer down
 * records the mouse position and the piece's position, and Update then moves the piece by the
 * mouse's movement each frame. Pointer up stops the drag and raises the drag-ended event, which
 * BoardManager forwards to LogicManager. Once SetOnFinalPosition has run, pointer presses are
 * ignored, so the piece stays in its slot; hover enter and exit are forwarded as events too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Templates.Games.Puzzle
{
    public class PuzzlePieceController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum DoubleClickSideType { Left, Right};

        protected bool _isDragging;
        protected Vector2 _dragStartedPos;
        protected Vector2 _initialPosition;
        
        public event Action<PuzzlePieceController> OnPuzzlePieceDragEnded;
        public event Action<PuzzlePieceController> OnPuzzlePieceDragStarted;
        public event Action<PuzzlePieceController> OnPuzzlePieceHoverStarted;
        public event Action<PuzzlePieceController> OnPuzzlePieceHoverEnded;

        /// <summary>
        /// Set only by SetOnFinalPosition and never cleared here.
        /// </summary>
        public bool IsOnFinalPosition { get; private set; }
        /// <summary>
        /// Serialized list of the slots this piece may snap to, searched by
        /// BoardManager.GetClosestBoardSlot.
        /// </summary>
        public List<BoardSlotController> BoardSlotPairs;
        
        public virtual void Initialize(Vector3 position)
        {
            _isDragging = false;
            UpdatePuzzlePieceLocalPosition(position);
        }

        public virtual void SetOnFinalPosition(BoardSlotController pair)
        {
            IsOnFinalPosition = true;
            // The position is set before reparenting, and SetParent keeps the world position by
            // default, so the piece sits exactly on the slot.
            transform.position = pair.transform.position;
            transform.SetParent(pair.transform);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsOnFinalPosition)
                return;

            StartedDragging();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsOnFinalPosition)
                return;

            StoppedDragging();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            OnPuzzlePieceHoverStarted?.Invoke(this);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            OnPuzzlePieceHoverEnded?.Invoke(this);
        }

        public virtual void UpdatePuzzlePieceLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        protected virtual void StartedDragging()
        {
            _isDragging = true;
            // Input.mousePosition is in screen pixels, and the Vector2 fields drop Z.
            _dragStartedPos = Input.mousePosition;
            _initialPosition = transform.position;
            // Moving the piece last among its siblings draws it above the other pieces.
            transform.SetAsLastSibling();
            OnPuzzlePieceDragStarted?.Invoke(this);
        }

        protected virtual void StoppedDragging()
        {
            // Dragging is cleared before the event fires, so a placement done by listeners sees a
            // stopped piece.
            _isDragging = false;
            OnPuzzlePieceDragEnded?.Invoke(this);
        }

        protected virtual void Update()
        {
            if (_isDragging)
            {
                // Keeps the grab offset. A piece at (400, 300) grabbed at (410, 310) and moved to
                // (460, 330) goes to (450, 320), with Z set to 0.
                UpdatePuzzlePiecePosition(_initialPosition - _dragStartedPos + (Vector2)Input.mousePosition);
            }
        }

        protected virtual void UpdatePuzzlePiecePosition(Vector3 position)
        {
            transform.position = position;
        }
    }
}
