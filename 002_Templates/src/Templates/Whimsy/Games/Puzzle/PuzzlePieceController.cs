/*
 * Draggable puzzle piece driven by pointer events. Pointer down starts a drag, Update moves the
 * piece with the cursor each frame, and pointer up ends the drag and raises an event for the
 * placement logic. Once SetOnFinalPosition snaps the piece into a slot, pointer down and up are
 * ignored so it stays put. Hover and rotation only raise events.
 */
using System;
using System.Collections.Generic;

namespace Templates.Whimsy.Games.Puzzle
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class PuzzlePieceController : MonoBehaviour, IPointerDownHandler,IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected bool _isDragging;
        protected Vector2 _dragStartedPos;
        protected Vector2 _initialPosition;
        /// <summary>
        /// Slots this piece may snap into; the first entry is also the position
        /// ResetBoardToStartPosition uses.
        /// </summary>
        public List<BoardSlotController> BoardSlotPairs;

        public bool IsOnFinalPosition { get; set; }

        protected enum DoubleClickSideType
        {
            Left,
            Right
        }

        public event Action<PuzzlePieceController> OnPuzzlePieceDragEnded;
        public event Action<PuzzlePieceController> OnPuzzlePieceDragStarted;
        public event Action<PuzzlePieceController> OnPuzzlePieceHoverStarted;
        public event Action<PuzzlePieceController> OnPuzzlePieceHoverEnded;
        public virtual event Action<PuzzlePieceController> OnPuzzlePieceRotation;

        public virtual void Initialize(Vector3 position)
        {
            _isDragging = false;
            UpdatePuzzlePieceLocalPosition(position);
        }

        public virtual void SetOnFinalPosition(BoardSlotController pair)
        {
            // Reparenting puts the piece under the slot, so it keeps the slot's position if the
            // slot moves.
            IsOnFinalPosition = true;
            transform.position = pair.transform.position;
            transform.SetParent(pair.transform);
        }

        /// <summary>
        /// Clears the flag and the slot's record but leaves the piece parented to the slot.
        /// </summary>
        public virtual void RemoveFromPosition(BoardSlotController pair)
        {
            IsOnFinalPosition = false;
            pair.RemovePuzzlePiece();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Placed pieces ignore presses, so they cannot be dragged again.
            if (IsOnFinalPosition)
            {
                return;
            }

            StartedDragging();
        }



        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsOnFinalPosition)
            {
                return;
            }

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

        public virtual void OnRotationEndEvent()
        {
            OnPuzzlePieceRotation?.Invoke(this);
        }

        public virtual void UpdatePuzzlePieceLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        public virtual void StartedDragging()
        {
            _isDragging = true;
            // Stores the press point and the piece position, both as Vector2 with z dropped. The
            // piece is then made the last sibling, so it renders above other UI siblings while
            // being dragged.
            _dragStartedPos = Input.mousePosition;
            _initialPosition = transform.position;
            //set last object in hierarchy
            transform.SetAsLastSibling();

            OnPuzzlePieceDragStarted?.Invoke(this);
        }

        protected virtual void StoppedDragging()
        {
            _isDragging = false;
            // Only the event is raised; the piece stays where it was dropped unless LogicManager
            // snaps it.
            OnPuzzlePieceDragEnded?.Invoke(this);
        }

        protected virtual void Update()
        {
            // Keeps the grab offset: a piece at (100, 200) pressed at (110, 190), with the mouse
            // moved to (150, 190), goes to (140, 200). Screen-pixel mouse deltas are added
            // straight to the world position, so the piece tracks the cursor one-to-one only where
            // those units match.
            if (_isDragging)
                UpdatePuzzlePiecePosition((_initialPosition - _dragStartedPos + (Vector2)Input.mousePosition));

        }

        protected virtual void UpdatePuzzlePiecePosition(Vector3 position)
        {
            transform.position = position;
        }

        protected virtual bool CheckBounds()
        {
            return true;
        }


    }
}
