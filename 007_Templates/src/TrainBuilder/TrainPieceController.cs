/*
 * Makes a UI image draggable and reports pointer activity through events. Pressing starts a drag:
 * the piece moves to its great-grandparent, is drawn last and stores its grab offset. Update then
 * follows the pointer in the scaled canvas's space until release raises OnPuzzlePieceDragEnded for
 * listeners to handle. After SetOnFinalPosition, presses and releases are ignored until
 * ResetDragPosition. Two clicks within 400 ms raise the double-click event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TrainBuilder
{
    public class TrainPieceController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public event Action<TrainPieceController> OnPuzzlePieceDoubleClicked;
        public event Action<TrainPieceController, PointerEventData> OnPuzzlePieceDragEnded;
        public event Action<TrainPieceController> OnPuzzlePieceDragStarted;
        public event Action<TrainPieceController> OnPuzzlePieceHoverStarted;
        public event Action<TrainPieceController> OnPuzzlePieceHoverEnded;

        /// <summary>
        /// While true, OnPointerDown and OnPointerUp return early, so the piece cannot be dragged;
        /// clicks and hover still raise events.
        /// </summary>
        public bool IsOnFinalPosition { get; private set; }
        public RectTransform RectTransform { get; private set; }

        protected bool _isDragging = false;
        /// <summary>
        /// _initialPosition and _initialSize are what ResetDragPosition restores.
        /// </summary>
        protected Vector2 _dragStartedPos, _initialPosition, _initialSize;

        private Image _image;
        [SerializeField] private TrainPieceView _trainPieceViewPrefab;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first click can never count as a double click.
        /// </summary>
        private DateTime _lastClickTime;
        [SerializeField] private Canvas scaledCanvas;

        protected enum DoubleClickSideType { Left, Right }
        private Vector2 _dragOffset = new Vector2();

        #region INITIALIZE
        public Sprite GetSprite() { return _image.sprite; }
        /// <summary>
        /// Reports a size 15% larger than the image, e.g. 100x50 becomes 115x57.5;
        /// TrainPieceView.Initialize sizes its view from this.
        /// </summary>
        public Vector2 GetSize() { return this.RectTransform.sizeDelta * 1.15f; }
        public TrainPieceView GetTrainPieceViewPrefab()
        {
            return this._trainPieceViewPrefab;
        }

        private void Awake()
        {
            this._image = GetComponent<Image>();
            this.RectTransform = GetComponent<RectTransform>();
            this._initialSize = this.RectTransform.sizeDelta;
            this._initialPosition = this.RectTransform.localPosition;
        }

        private void Start() { }

        #endregion

        #region PUBLIC_METHODS
        public virtual void SetOnFinalPosition()
        {
            this.IsOnFinalPosition = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Example: clicks at 0 and 300 ms fire the event; the stored time only updates on a
            // single click, so it stays at 0 afterwards.
            if (DateTime.Now.Subtract(_lastClickTime).TotalMilliseconds < 400)
            {
                this.OnPuzzlePieceDoubleClicked?.Invoke(this);
                TrainBuilderAudioManager.Instance.PlayTrainReturn();
            }
            else
            {
                this._lastClickTime = DateTime.Now;
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (this.IsOnFinalPosition)
                return;

            StartedDragging();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (this.IsOnFinalPosition)
                return;

            StoppedDragging(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            this.OnPuzzlePieceHoverStarted?.Invoke(this);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            this.OnPuzzlePieceHoverEnded?.Invoke(this);
        }

        public virtual void UpdatePuzzlePieceLocalPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        /// <summary>
        /// Reset the drag position so that it's back to it's original position.
        /// </summary>
        public void ResetDragPosition()
        {
            // Restores the size from Awake and the position from the last drag start, and makes
            // the piece draggable again.
            this.RectTransform.sizeDelta = this._initialSize;
            this.UpdatePuzzlePiecePosition(this._initialPosition);
            this.IsOnFinalPosition = false;
        }
        #endregion

        #region PRIVATE_METHODS
        protected virtual void StartedDragging()
        {
            this._isDragging = true;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(scaledCanvas.transform as RectTransform, Input.mousePosition, null, out var canvasPosition);
            this._dragStartedPos = canvasPosition;
            // Recorded before reparenting; this is the position ResetDragPosition goes back to.
            this._initialPosition = RectTransform.localPosition;

            // Moving to the great-grandparent lets the piece leave its current container while
            // dragged; SetAsLastSibling draws it above its new siblings.
            transform.SetParent(transform.parent.parent.parent);
            transform.SetAsLastSibling();

            this.OnPuzzlePieceDragStarted?.Invoke(this);
            // Pointer position inside the piece; Update subtracts it so the piece keeps the point
            // where it was grabbed.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform, Input.mousePosition, null, out var pointerOffset);
            this._dragOffset = pointerOffset;
            TrainBuilderAudioManager.Instance.PlayTrainGrab();
        }

        protected virtual void StoppedDragging(PointerEventData eventData)
        {
            this._isDragging = false;
            // Only clears the flag and notifies; placing or returning the piece is left to
            // listeners.
            this.OnPuzzlePieceDragEnded?.Invoke(this, eventData);
        }

        protected virtual void Update()
        {
            if (this._isDragging)
            {
                // Reads the pointer from Input.mousePosition each frame rather than from event
                // data.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(scaledCanvas.transform as RectTransform, Input.mousePosition, null, out var position);
                this.UpdatePuzzlePiecePosition(position - _dragOffset);
            }
        }

        protected virtual void UpdatePuzzlePiecePosition(Vector3 position)
        {
            this.RectTransform.localPosition = position;
        }
        #endregion
    }
}
