using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MarbleSolitaireGame
{
    /// <summary>
    /// One hole of the board. A press on it is reported to the board; it holds at most one marble,
    /// and a Blocked slot (outside the board's shape) never takes one.
    /// </summary>
    public class BoardSlotController : MonoBehaviour, IPointerDownHandler
    {
        private BoardCoords _coords;
        private BoardSlotType _slotType;
        private MarbleController _assignedMarble;
        private Action<BoardSlotController> _onPressed;

        public BoardCoords GetSlotPosition => _coords;
        public bool IsFree => _assignedMarble == null;
        public bool CanAssignMarble => IsFree && _slotType != BoardSlotType.Blocked;
        public MarbleController GetAssignedMarble => _assignedMarble;

        public void Initialize(BoardCoords coords, BoardSlotType slotType, Action<BoardSlotController> onPressed)
        {
            _coords = coords;
            _slotType = slotType;
            _onPressed = onPressed;
            // Blocked cells keep their place in the grid but are not shown.
            gameObject.SetActive(slotType != BoardSlotType.Blocked);
        }

        /// <summary>
        /// Puts the marble on this slot (null frees it) and moves it here.
        /// </summary>
        public void AssignMarble(MarbleController marble)
        {
            _assignedMarble = marble;
            if (marble != null)
            {
                marble.UpdateMarblePosition(this);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _onPressed?.Invoke(this);
        }
    }
}
