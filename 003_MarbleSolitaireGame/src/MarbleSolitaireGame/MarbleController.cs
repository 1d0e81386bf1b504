/*
 * Visual marble on a UI canvas: it shows a sprite and sits on a board slot. While its drag flag is
 * set, it follows the pointer each frame, scaled up and drawn above its siblings. Starting and
 * stopping a drag each play a DOTween animation, and any running one is killed first. A drag ends
 * through UpdateDragging(false), a global pointer-up event, or a physics raycast in Update that
 * hits an object without a BoardSlotController; in that last case the marble also snaps back to
 * its remembered slot. UpdateMarblePosition must be called before DraggingFailed, because that is
 * where the slot is remembered.
 */
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System;
using Advent.Core;

namespace MarbleSolitaireGame
{
    public class MarbleController : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private StartDraggingAnimationDTO _startDragAnimDTO;
        [SerializeField]
        private StopDraggingAnimationDTO _stopDragAnimDTO;

        private RectTransform _rectTransform;
        private Vector2 _initialPosition;
        private Vector3 _initialScale;
        private Quaternion _initialRotation;

        /// <summary>
        /// Scale used while dragging, 1.2 times the starting scale; for example, (1,1,1) becomes
        /// (1.2,1.2,1.2).
        /// </summary>
        private Vector3 _draggingScale;

        private bool _isDragging;
        private Vector2 _dragStartedPos;

        private Sequence _tweenSequence;
        private Canvas canvas;
        private BoardSlotController _slot;
        /// <summary>
        /// Pointer position inside the marble's own rectangle at drag start. Update subtracts it so
        /// the marble keeps its grab point under the pointer.
        /// </summary>
        private Vector2 _dragOffset;


        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _initialScale = _rectTransform.localScale;
            _initialRotation = _image.transform.localRotation;

            _draggingScale = _initialScale * 1.2f;

            _isDragging = false;

            // Walks up through nested canvases so drag positions are computed in the outermost
            // canvas space. Any inner canvas would put the marble in a different coordinate space and it
            // would jump while dragging.
            canvas = GetComponentInParent<Canvas>().rootCanvas;
        }

        /// <summary>
        /// Each call registers the pointer-up listener, and OnDestroy removes it, so a destroyed
        /// marble no longer reacts.
        /// </summary>
        public void Initialize(Sprite sprite, Vector2 size)
        {
            _image.sprite = sprite;
            _rectTransform.sizeDelta = size;

			EventManager.instance.AddEventListener(MarbleSolitaireEvents.OnPointerUp, ResetMarbleIfDragging);
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.OnPointerUp, ResetMarbleIfDragging);
        }

        /// <summary>
        /// Moves the marble to the slot's world position and remembers the slot as the place
        /// DraggingFailed returns it to.
        /// </summary>
        public void UpdateMarblePosition(BoardSlotController slot)
        {
            _slot = slot;
            _rectTransform.position = (slot.transform as RectTransform).position;
            _initialPosition = (slot.transform as RectTransform).position;
        }
        public void UpdateMarbleAnchoredPosition(Vector2 position)
        {
            _rectTransform.anchoredPosition = position;
        }

        public void UpdateMarbleRotation(Vector3 rotation)
        {
            _image.transform.localRotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
        }

        public void ResetRotation()
        {
            _image.transform.localRotation = _initialRotation;
        }

        public void DraggingFailed()
        {
            StoppedDragging();
            UpdateMarblePosition(_slot);
        }

		/// <summary>
		/// The event payload is ignored. Only the marble's own flag is cleared, its scale restored
		/// and the stop animation played. Its position is left where the drag put it, unlike
		/// DraggingFailed, and LogicManager's selected slot is not touched.
		/// </summary>
		public void ResetMarbleIfDragging(object e) 
        {
            if (_isDragging)
            {
                UpdateDragging(false);
            }
        }

        public void UpdateDragging(bool isDragging)
        {
            if (isDragging)
            {
                StartedDragging();
                return;
            }

            StoppedDragging();
        }

        private void StartedDragging()
        {
            _isDragging = true;

			// The pointer is converted with a null camera, which matches a Screen Space Overlay
			// canvas.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, null, out Vector2 dragStartedPos);
			_dragStartedPos = dragStartedPos;

			_rectTransform.localScale = _draggingScale;

			// Moving to the last sibling makes the marble draw on top of the other children of its
			// parent.
			transform.SetAsLastSibling();

            // Measured after the scale change, so the offset is in the enlarged marble's local
            // units.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, Input.mousePosition, null, out Vector2 dragOffset);
            _dragOffset = dragOffset;

            AnimateMarble(startDragging: true);
        }

        private void StoppedDragging()
        {
            _isDragging = false;

            _rectTransform.localScale = _initialScale;

            AnimateMarble(startDragging: false);

        }

        private void Update()
        {
            if (_isDragging)
            {
                // Convert the current mouse position to local space within the canvas
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    canvas.transform as RectTransform, Input.mousePosition, null, out Vector2 dragPosition);

                // Update the marble's position relative to where the drag began
                _rectTransform.localPosition = dragPosition - _dragOffset;
            }

            // This raycast runs every frame, and while a drag is active any hit without
            // a BoardSlotController sends the marble back to its slot.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Nothing happens when the ray hits no collider. Only a hit on an object that lacks a
            // BoardSlotController cancels the drag.
            if (_isDragging && Physics.Raycast(ray, out RaycastHit hit))
            {
                var target = hit.collider.gameObject?.GetComponent<BoardSlotController>();
                if(target == null)
                {
                    Debug.Log("No slot found under marble, returning.");
                    DraggingFailed();
                }
            }
        }

        private void AnimateMarble(bool startDragging)
        {
            // Killing the previous sequence first keeps the start and stop animations from running
            // together.
            CleanTweenSequence();

            if (startDragging)
            {
                StartDraggingAnimation(_startDragAnimDTO);
            }
            else
            {
                StopDraggingAnimation(_stopDragAnimDTO);
            }
        }

        #region Animations
        private void StartDraggingAnimation(StartDraggingAnimationDTO dto)
        {
            // Join adds the punch at the start of the fresh sequence. With the defaults, it
            // punches the scale by 0.4 per axis over 0.5 seconds with vibrato 8 and elasticity
            // 0.5, around the 1.2 drag scale set just before.
            _tweenSequence
                .Join(_rectTransform.DOPunchScale(dto.ScalePunch, dto.Duration, dto.VibrationIntensity, dto.ElasticIntensity));
        }

        private void StopDraggingAnimation(StopDraggingAnimationDTO dto)
        {
            // With the defaults, it shakes the position for 0.3 seconds at strength 7 with vibrato
            // 17, starting from wherever the marble currently is.
            _tweenSequence
                .Join(_rectTransform.DOShakePosition(dto.Duration, dto.Strength, dto.VibrationIntensity));

        }
        private void CleanTweenSequence()
        {
            if (_tweenSequence != null && _tweenSequence.IsActive())
            {
                _tweenSequence.Kill();
            }

            _tweenSequence = DOTween.Sequence();
        }
        #endregion Animations

        #region DTOs
        /// <summary>
        /// Serialized so the inspector can override these defaults per marble.
        /// </summary>
        [Serializable]
        protected class StartDraggingAnimationDTO
        {
            public Vector3 ScalePunch = new Vector3(0.4f, 0.4f, 0.4f);

            public float Duration = 0.5f;
            public int VibrationIntensity = 8;
            public float ElasticIntensity = 0.5f;
        }

        [Serializable]
        protected class StopDraggingAnimationDTO
        {
            public float Duration = 0.3f;
            public float Strength = 7f;
            public int VibrationIntensity = 17;
        }
        #endregion DTOs
    }
}
